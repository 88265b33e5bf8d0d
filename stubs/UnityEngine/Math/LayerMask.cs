// Stand-in for Unity's LayerMask: real maths, written for this project.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    // Built-in layers are fixed; any other name gets the next free index from 8 upward (up to 31) and keeps it.
    [Serializable]
    public struct LayerMask
    {
        private static readonly object gate = new object();
        private static readonly string[] names = CreateTable();

        private static string[] CreateTable()
        {
            string[] table = new string[32];
            table[0] = "Default";
            table[1] = "TransparentFX";
            table[2] = "Ignore Raycast";
            table[4] = "Water";
            table[5] = "UI";
            return table;
        }

        private int m_Mask;

        public int value
        {
            get => m_Mask;
            set => m_Mask = value;
        }

        public static implicit operator int(LayerMask mask) => mask.m_Mask;

        public static implicit operator LayerMask(int intVal)
        {
            LayerMask mask;
            mask.m_Mask = intVal;
            return mask;
        }

        public static string LayerToName(int layer)
        {
            if (layer < 0 || layer >= 32)
            {
                return "";
            }
            lock (gate)
            {
                return names[layer] ?? "";
            }
        }

        public static int NameToLayer(string layerName)
        {
            if (string.IsNullOrEmpty(layerName))
            {
                return -1;
            }
            lock (gate)
            {
                for (int i = 0; i < 32; i++)
                {
                    if (names[i] == layerName)
                    {
                        return i;
                    }
                }
                // Unity's NameToLayer returns -1 for a name that is not set up in the project.
                // This stub instead writes the name into the first empty slot from 8 to 31, so
                // lookups succeed until those 24 slots are used. The name then also comes back
                // from LayerToName.
                for (int i = 8; i < 32; i++)
                {
                    if (names[i] == null)
                    {
                        names[i] = layerName;
                        return i;
                    }
                }
                return -1;
            }
        }

        public static int GetMask(params string[] layerNames)
        {
            if (layerNames == null)
            {
                throw new ArgumentNullException(nameof(layerNames));
            }
            int mask = 0;
            foreach (string layerName in layerNames)
            {
                // Because NameToLayer registers unknown names, GetMask here sets a bit for them,
                // where Unity skips them. For example, GetMask("Water", "Foo") with no earlier
                // registrations gives 1 << 4 | 1 << 8 = 272 rather than 16.
                int layer = NameToLayer(layerName);
                if (layer != -1)
                {
                    mask |= 1 << layer;
                }
            }
            return mask;
        }
    }
}
