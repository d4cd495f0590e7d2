using System;
using UnityEngine;

namespace SyvoVex
{
    /// <summary>
    /// One ghost step: body position, z rotation and facing. Plain numbers only, so it serializes
    /// without the engine's types.
    /// </summary>
    [Serializable]
    public class GhostRecord
    {
        public float BodyPosition_x;
        public float BodyPosition_y;
        public float BodyPosition_z;
        public float RotationZ;
        public bool Direction;

        public GhostRecord(Vector3 bodyPosition, float rotationZ, bool direction)
        {
            BodyPosition_x = bodyPosition.x;
            BodyPosition_y = bodyPosition.y;
            BodyPosition_z = bodyPosition.z;
            RotationZ = rotationZ;
            Direction = direction;
        }
    }
}
