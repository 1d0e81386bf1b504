#if !UNITY_EDITOR && UNITY_IOS
using System;
using UnityEngine.Purchasing;
using UnityEngine.Purchasing.Security;
#endif
#pragma warning disable 0219

namespace UnityEngine.Purchasing.Security {
    public class AppleStoreKitTestTangle
    {
        public static byte[] Data() { if (!IsPopulated) { return null; } else {return Obfuscator.DeObfuscate(data, order, key);
            }
        }
        private static byte[] data = System.Convert.FromBase64String("7fu632FyIZTQgZiiB4J4BEVappCfDlsK9eAUMNM+h20VQ3tnTgPg5I29D4yHjw+MjI1W8h2xof6CVhqreoCMjIaIjY4PjIyNP41tsXxlZO+Bhd754v/oxuT5vIa9hIuO2ImLno/Y3ryavZiLhKcLxQt6gIyEjJuFvQ+O+b0Pj9Etjo+Mj4+MjL2Ai4TGHjaHdSyss0XsVKlF05L4s1ceVl77nX995GFA7xT8dO0HCcW1STAGWmn1JSIl4CpMV+Wg60FCpIbdoW6HgYXe+eL/6Mbk+bycvYKLjtiJhuqoNCbhvuggVU8X9cWCZEFMqoBLkJ6MjHKJiL2OjIxyvYOLjtiQgozFC3qAjISMm4Xe+eL/6Mbk+b0PjImOgYXe+eL/6Mbk+bycvYKLjtiJ3vni/+jG5Pm9k5qAv729ub28vLpNyqXGZtdMpoTboSgnhI72v7xRZRR2PgfYEmKQpTXSp1z+ErjKujbL+bycvYKLjtiJh4GF3vni/+jG5PkGIXgSPYS1LuP2Rqvdh5dsBFz/+6+9gIuEpwvFC3qAjIyMiI2OD4yCuL++uNeagLm9vb6/ury6uL++uNeANrUd5otJcYBoGN1AHEU3qHnVRLyXHA00MmiBRrE2g8nvq3eJpDvEME1bkM0T2jS1Hfr7318lxv3jNepq4m2Wa4DlQKjjTvuFeMeGI/f5sYa0wUbC400+0joYNzQl0Mf5JmLiQumx4A3UvgFHu4unnJYAxEOFcuvuJhoXpk6nVV0/bFjXgLSW4uqlJAj1xUNNSJ+c54KBI6KIR+L36fKtkWKEBfXoQwx/AP9qipfjq596vzyh+GvBPJ9ecG6S04DwNdVaLfFp8mY6zQywCrD93FxJ0AAoUfLn1ZdTpwvFC3qAjIyGiI290rycvYKLjthJJIY+Qu+CdjkxelYJ06VmyoB8YLycvYKLjtiJhoGF3vni/+jG5Pm8jHKJiY6Pjwm9m4uO2JCojIxyiYG9h4uFpouMiIiKjo69gIuEpwvFC0L1IdA3s9LdptGkAVBPWqeaUq85vdK8nL2Ci47YiY6Bhd754v/oxuSGvYSLjtiJi56P2N68mr2Yi4SnC8wo84QAN7CwQP3aVWBiWFf6RR6JT3Zr0p9Mj46MjYwutr20vYKLjtgBbPxWx8h+oJQbjtsMK8lj+PrW3pNhphyIKrDC");
        private static int[] order = new int[] { 43,41,14,31,4,5,43,15,34,26,31,35,28,28,14,43,37,33,26,19,28,43,23,37,32,33,28,36,40,38,37,39,42,41,40,39,38,37,41,40,40,43,43,43,44 };
        private static int key = 141;
        public static readonly bool IsPopulated = true;
    }
}
