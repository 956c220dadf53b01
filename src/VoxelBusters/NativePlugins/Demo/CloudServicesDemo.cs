/*
 * Declares an empty class that derives from NPDisabledFeatureDemo.
 */
using UnityEngine;
using UnityEngine.SceneManagement;

namespace VoxelBusters.NativePlugins.Demo
{
    public class CloudServicesDemo : NPDisabledFeatureDemo
    {
    }
}
