// Stand-in for Isometric Tools (IsoTools.IsoUtils): the vector helpers the game calls.
using UnityEngine;

namespace IsoTools
{
    public static class IsoUtils
    {
        public static readonly Vector3 vec3OneZ = new Vector3(0f, 0f, 1f);

        public static Vector3 Vec3ChangeZ(Vector3 v, float z)
        {
            return new Vector3(v.x, v.y, z);
        }

        public static Vector3 Vec3FromVec2(Vector2 v)
        {
            return new Vector3(v.x, v.y, 0f);
        }
    }
}
