// Stand-in for Isometric Tools (IsoTools.IsoWorld): the isometric world and its conversion between iso
// positions (in tiles) and screen (world-space) positions. The tile grid is turned by 90 - tileAngle
// degrees, scaled by tileSize times root two, squashed vertically by tileRatio; iso height z lifts a point
// by tileHeight per unit.
using UnityEngine;

namespace IsoTools
{
    public class IsoWorld : MonoBehaviour
    {
        public float tileSize = 32f;
        public float tileRatio = 0.5f;
        public float tileAngle = 45f;
        public float tileHeight = 32f;

        public Vector2 IsoToScreen(Vector3 isoPos)
        {
            float angle = (90f - tileAngle) * Mathf.Deg2Rad;
            float cos = Mathf.Cos(angle);
            float sin = Mathf.Sin(angle);
            float scale = tileSize * Mathf.Sqrt(2f);
            float x = (cos * isoPos.x - sin * isoPos.y) * scale;
            float y = (sin * isoPos.x + cos * isoPos.y) * scale * tileRatio;
            return new Vector2(x, y + isoPos.z * tileHeight);
        }

        public Vector3 ScreenToIso(Vector2 screenPos)
        {
            return ScreenToIso(screenPos, 0f);
        }

        /// <summary>
        /// The iso position at height isoZ that shows at the given screen position.
        /// </summary>
        public Vector3 ScreenToIso(Vector2 screenPos, float isoZ)
        {
            float angle = (90f - tileAngle) * Mathf.Deg2Rad;
            float cos = Mathf.Cos(angle);
            float sin = Mathf.Sin(angle);
            float scale = tileSize * Mathf.Sqrt(2f);
            float x = screenPos.x / scale;
            float y = (screenPos.y - isoZ * tileHeight) / (tileRatio * scale);
            return new Vector3(cos * x + sin * y, -sin * x + cos * y, isoZ);
        }

        /// <summary>
        /// The tile under the mouse, on the ground (iso height 0), seen through the given camera.
        /// </summary>
        public Vector3 MouseIsoTilePosition(Camera camera)
        {
            Vector3 world = camera.ScreenToWorldPoint(Input.mousePosition);
            Vector3 iso = ScreenToIso(new Vector2(world.x, world.y), 0f);
            return new Vector3(Mathf.Floor(iso.x), Mathf.Floor(iso.y), 0f);
        }

        /// <summary>
        /// Asks for the objects' draw order to be sorted again; nothing is drawn headless, so there is
        /// no order to keep.
        /// </summary>
        public void MarkDirty()
        {
        }
    }
}
