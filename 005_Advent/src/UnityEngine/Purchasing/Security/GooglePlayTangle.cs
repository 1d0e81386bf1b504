#if UNITY_ANDROID && !UNITY_EDITOR
using System;
using UnityEngine.Purchasing;
using UnityEngine.Purchasing.Security;
#endif
#pragma warning disable 0219
namespace UnityEngine.Purchasing.Security {
    public class GooglePlayTangle
    {
        public static byte[] Data() { if (!IsPopulated) { return null; } else {return Obfuscator.DeObfuscate(data, order, key);
            }
        }
        private static byte[] data = System.Convert.FromBase64String("CrwLvMa5Kc0Qo+MnBM+Pfx7HQ2rfnn1g0p64NM1pvehILVVfULe0bpqgN4XCOaQHaUPn3nf/7wmmEEb/RvR3VEZ7cH9c8D7wgXt3d3dzdnWXRCXoi1Btu3RKuSJ5bCgsl3f+2Jly6w0HxVdJkLG4Tu8TdBLqa3lIwsKCALocDnon0DXqqyreMlloSjrokrU5CGlR3WW22gA9kgfAxP4f18i7HsHoR1MnjwWe+IPcwERLBcxl9Hd5dkb0d3x09Hd3dv96vRMRgOQRKX3p567VfW1SmTZaTI/KqQeAq7f+6jOsatgn7IG5hE5fYVTANJN5q5Vj4sjaRxwXZQKWrNZSu09xCyErVn1Qxv6m6l7lFYQcs+c7SPFNS6OU5xJ7ma1fdXR1d3Z3");
        private static int[] order = new int[] { 8,12,2,8,11,5,13,8,9,12,11,12,12,13,14 };
        private static int key = 118;

        public static readonly bool IsPopulated = true;
    }
}
