/*
 * Holds one grid cell's kind and two per-round flags, the hidden bad-ice flag and whether the tile
 * was stepped on or revealed, caches its Image and Button on first use, and passes clicks to the
 * enclosing game.
 */
#pragma warning disable 0414, 0219
using System;
using UnityEngine;
using UnityEngine.UI;

public class ThinIceGameTile : MonoBehaviour
{
    public enum TileType
    {
        Regular = 0,
        Start = 1,
        End = 2
    }
    

    public TileType tileType;
    /// <summary>
    /// Kept out of Unity serialization; the game resets both flags when it repopulates the grid.
    /// </summary>
    [NonSerialized]
    public bool isBadTile = false;
    [NonSerialized]
    public bool visited = false;

    private Image _image;
    public Image Image
    {
        get
        {
            if (_image == null)
            {
                _image = this.GetComponent<Image>();
            }
            return _image;
        }
    }

    private Button _button;
    public Button Button
    {
        get
        {
            if (_button == null)
            {
                _button = this.GetComponent<Button>();
            }
            return _button;
        }
    }

    // Called when clicked
    public void Clicked()
    {
        // Searched on every click, so the tile must sit under a ThinIceGame.
        ThinIceGame game = GetComponentInParent<ThinIceGame>();
        game.MoveToTile(this);
    }
}
