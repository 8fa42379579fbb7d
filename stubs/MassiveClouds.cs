// Stand-in for the MassiveClouds asset (namespace Mewlist.MassiveClouds): the physics cloud renderer
// only holds the resolution of its two passes. Leaves out all cloud rendering, profiles and parameters.
using System;
using UnityEngine;

namespace Mewlist.MassiveClouds;

public class MassiveCloudsPhysicsCloud : MonoBehaviour
{
    [Serializable]
    public class Pass
    {
        public float resolution = 1f;
    }

    public Pass PhysicsCloudPass = new(), LayeredCloudPass = new();
}
