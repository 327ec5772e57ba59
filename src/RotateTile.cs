/*
 * Models one rotatable puzzle tile with four connection flags indexed by ConnectionDirection and a
 * skin, chosen by name, that supplies its sprites. Rotate shifts the flags one slot per step,
 * advances rotationIndex and then calls UpdateImage. UpdateImage picks the sprite or child object
 * for that index, adds "_correct" when isCorrect is set, and can turn the transform. SetSkin must
 * run before anything is drawn, since UpdateImage does nothing while skin is null. Pointer click
 * and drag events forward the tile's grid position to onButtonClicked or onButtonDragged when a
 * listener is attached.
 */
using UnityEngine;
using UnityEngine.EventSystems;

public class RotateTile : MonoBehaviour {
    [System.Serializable]
    public class TileSkin {
        public string skinName;
        public string[] spriteNames;
        public GameObject[] spriteObjects;
        public bool useRotation;
        public int rotationCountOffset;
    }

    public bool isCornerPiece;
    public bool[] connections = new bool[4];
    bool[] tempConnections = new bool[4];
    public System.Action onTileRotated;
    public System.Action<IntVector2,bool> onButtonClicked;
    public System.Action<IntVector2,bool> onButtonDragged;
    public bool canBeMoved = true;
    public int rotationCount;
    public TileSkin[] skins;
    public UIImage image;
    public IntVector2 position = new IntVector2();

    int rotationIndex;
    TileSkin skin;

    public bool isCorrect;

    public enum ConnectionDirection { Left = 0, Up, Right, Down }

    public void ShowImage( bool show ) {
        SceneToolbox.SetActive( image.gameObject, show );
    }

    /// <summary>
    /// When several skins share the name, the last match wins; when none match, the previous skin
    /// is kept.
    /// </summary>
    public virtual void SetSkin( string skinName ) {
        for ( int i = 0; i < skins.Length; i++ ) {
            if ( ToolBox.StringCompare( skins[i].skinName, skinName ) ) {
                skin = skins[i];
            }
        }
        UpdateImage();
    }
    public void UpdateImage() {
        if ( image != null && skin != null ) {
            if ( skin.spriteObjects != null && skin.spriteObjects.Length > 0 ) {
                // switch images by setting active the correct one
                for ( int i = 0; i < transform.childCount; i++ ) {
                    Transform child = transform.GetChild( i );
                    SceneToolbox.SetActive( child.gameObject, false );
                }
                // Clamping lets a skin with fewer than four objects reuse its last one; for
                // example, two objects at rotationIndex 3 select index 1.
                GameObject spriteObject = skin.spriteObjects[Mathf.Clamp( rotationIndex, 0, skin.spriteObjects.Length - 1 )];
                SceneToolbox.SetActive( spriteObject, true );

                // reference the new image
                image = spriteObject.GetComponent<UIImage>();
            }

            string spriteName = skin.spriteNames[Mathf.Clamp( rotationIndex, 0, skin.spriteNames.Length - 1 )];
            if ( isCorrect ) {
                spriteName += "_correct";
            }

            image.ChangeSprite( spriteName );

            // set the image scale to be the same size as the native res of the image
            image.SetNativeSize();

            // Set the pivot point of the image inside the rect transform so it matches the sprite's pivot point
            Vector2 pivot = new Vector2( image.sprite.pivot.x / image.sprite.textureRect.width,
                                         image.sprite.pivot.y / image.sprite.textureRect.height );
            // The sprite pivot is in pixels, so dividing by the rect size gives the normalized
            // pivot; for example, pivot (32,16) in a 64x64 rect becomes (0.5, 0.25).
            image.rectTransform.pivot = pivot;

            image.rectTransform.localPosition = Vector3.zero;

            if ( skin.useRotation ) {
                // Example: rotationIndex 2 with offset 1 gives 3 turns, a Z angle of -270 degrees;
                // negative Z angles turn clockwise.
                int rotations = rotationIndex + skin.rotationCountOffset;
                transform.localRotation = Quaternion.Euler( 0, 0, -rotations * 90 );
            }
        }
    }

    // callback
    public void ButtonClicked( bool leftClick ) {
        if ( onButtonClicked != null ) {
            onButtonClicked( position, leftClick );
        }
    }
    public void Rotate() {
        Rotate( 1, true, -1 );
    }

    public void ButtonClicked( BaseEventData data ) {
        PointerEventData pointerData = data as PointerEventData;
        switch ( pointerData.button ) {
            case PointerEventData.InputButton.Left:
                ButtonClicked( true );
                break;
            case PointerEventData.InputButton.Right:
                ButtonClicked( false );
                break;
        }
    }
    public void ButtonBeginDrag( BaseEventData data ) {
        if ( onButtonDragged != null ) {
            onButtonDragged( position, true );
        }
    }
    public void ButtonEndDrag( BaseEventData data ) {
        if ( onButtonDragged != null ) {
            onButtonDragged( position, false );
        }
    }

    /// <summary>
    /// Each step copies the flags, then sets connections[i] from tempConnections[i + direction],
    /// wrapping -1 to 3 and 4 to 0. With the default -1, a Left-only tile {T,F,F,F} becomes Up-only
    /// {F,T,F,F}, which is a clockwise quarter turn. rotationCount grows without limit while
    /// rotationIndex cycles 0 to 3, and the image refreshes once after all steps.
    /// </summary>
    public void Rotate( int steps, bool reportRotation = true, int direction = -1 ) {
        for ( int i = 0; i < steps; i++ ) {
            for ( int j = 0; j < 4; j++ ) {
                tempConnections[j] = connections[j];
            }
            for ( int connectionIndex = 0; connectionIndex < 4; connectionIndex++ ) {
                int newIndex = connectionIndex + direction;
                if ( newIndex < 0 ) {
                    newIndex = 3;
                }
                if ( newIndex > 3 ) {
                    newIndex = 0;
                }
                connections[connectionIndex] = tempConnections[newIndex];
            }

            rotationCount++;

            rotationIndex++;
            if ( rotationIndex >= 4 ) {
                rotationIndex = 0;
            }
        }

        UpdateImage();

        // Passing reportRotation as false rotates the tile without raising onTileRotated.
        if ( onTileRotated != null ) {
            if ( reportRotation ) {
                onTileRotated();
            }
        }
    }

    public bool IsConnection( ConnectionDirection direction ) {
        return connections[(int)direction];
    }

    /// <summary>
    /// Returns the lowest-indexed open side other than the entry side. A tile with no other open
    /// side logs an error and falls back to Left.
    /// </summary>
    public ConnectionDirection GetExitConnectionDirection( ConnectionDirection inputConnection ) {
        for ( int i = 0; i < 4; i++ ) {
            if ( i != (int)inputConnection && connections[i] ) {
                return ( (ConnectionDirection)i );
            }
        }
        Debug.LogError( "Unable to find exit connection for tile using input connection " + inputConnection, gameObject );
        return ConnectionDirection.Left;
    }
}
