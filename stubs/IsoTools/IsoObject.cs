// Stand-in for Isometric Tools (IsoTools.IsoObject): an object placed by its iso position (in tiles) and
// size. Setting the position places its transform at the matching screen position of the IsoWorld.
using UnityEngine;

namespace IsoTools
{
    public class IsoObject : MonoBehaviour
    {
        private Vector3 isoPosition = Vector3.zero;
        private Vector3 isoSize = Vector3.one;

        public Vector3 position
        {
            get { return isoPosition; }
            set
            {
                isoPosition = value;
                FixTransform();
            }
        }

        public float positionX
        {
            get { return isoPosition.x; }
            set { position = new Vector3(value, isoPosition.y, isoPosition.z); }
        }

        public float positionY
        {
            get { return isoPosition.y; }
            set { position = new Vector3(isoPosition.x, value, isoPosition.z); }
        }

        public float positionZ
        {
            get { return isoPosition.z; }
            set { position = new Vector3(isoPosition.x, isoPosition.y, value); }
        }

        /// <summary>
        /// The tile the object stands on: its position rounded to whole tiles.
        /// </summary>
        public Vector3 tilePosition
        {
            get { return new Vector3(Mathf.Round(isoPosition.x), Mathf.Round(isoPosition.y), Mathf.Round(isoPosition.z)); }
            set { position = value; }
        }

        public Vector2 tilePositionXY
        {
            get { return new Vector2(Mathf.Round(isoPosition.x), Mathf.Round(isoPosition.y)); }
        }

        public float tilePositionX
        {
            get { return Mathf.Round(isoPosition.x); }
            set { positionX = value; }
        }

        public float tilePositionY
        {
            get { return Mathf.Round(isoPosition.y); }
            set { positionY = value; }
        }

        public Vector3 size
        {
            get { return isoSize; }
            set { isoSize = value; }
        }

        public float sizeX
        {
            get { return isoSize.x; }
            set { isoSize = new Vector3(value, isoSize.y, isoSize.z); }
        }

        public float sizeY
        {
            get { return isoSize.y; }
            set { isoSize = new Vector3(isoSize.x, value, isoSize.z); }
        }

        /// <summary>
        /// Takes the iso position back from where the transform now stands (keeping the iso height).
        /// </summary>
        public void FixIsoPosition()
        {
            IsoWorld world = FindWorld();
            if (world != null)
            {
                Vector3 screen = transform.position;
                isoPosition = world.ScreenToIso(new Vector2(screen.x, screen.y), isoPosition.z);
            }
        }

        private void FixTransform()
        {
            IsoWorld world = FindWorld();
            if (world != null)
            {
                Vector2 screen = world.IsoToScreen(isoPosition);
                transform.position = new Vector3(screen.x, screen.y, transform.position.z);
            }
        }

        private IsoWorld FindWorld()
        {
            IsoWorld world = GetComponentInParent<IsoWorld>();
            if (world == null)
            {
                world = FindObjectOfType<IsoWorld>();
            }
            return world;
        }
    }
}
