/*
 * A serializable set of per-prefab pool settings with defaults. It holds data only, so any
 * preloading, growth, culling or limit behaviour lives in the code that reads these fields.
 */
using UnityEngine;

namespace EZ_Pooling
{
    [System.Serializable()]
    public class EZ_PrefabPoolOption
    {
        public Transform prefabTransform;

        public int instancesToPreload = 1;
        public bool showDebugLog = false;
        public bool poolCanGrow = true;
        public bool cullDespawned = false;

        public int cullAbove = 10;
        public float cullDelay = 2;
        public int cullAmount = 1;

        public bool enableHardLimit = false;
        public int hardLimit = 10;
        public bool recycle = false;

        public bool isPoolExpanded = true;
    }
}
