#if !UNITY_EDITOR && UNITY_IOS
using System;
using UnityEngine.Purchasing;
using UnityEngine.Purchasing.Security;
#endif

namespace UnityEngine.Purchasing.Security {
    public class AppleTangle
    {
        public static byte[] Data() { if (!IsPopulated) { return null; } else {return Obfuscator.DeObfuscate(data, order, key);
            }
        }
        private static byte[] data = System.Convert.FromBase64String("9Pi7vaqssb6xu7msvfiot7Sxu6G6tL34q6y5try5qrz4rL2qtav4uXN7qUqfi40Zd/eZayAjO6gVPnuU+Le++KywvfissL22+LmoqLSxu7nr7oLouunT6NHe243c3svajYvpy6H4uaurrbW9q/i5u7u9qKy5tru99+hZG97Q897Z3d3f2troWW7CWWvyXpBeL9XZ2d3d2Oi66dPo0d7bjd80peFbU4v4C+AcaWdCl9KzJ/Mk3djbWtnX2Oha2dLaWtnZ2DxJcdG87fvNk82BxWtMLy5ERheIYhmAiLG+sbu5rLG3tviZraywt6qxrKHpZiyrQzYKvNcToZfsAHrmIaAnsxDt6uns6Ovugs/V6+3o6ujh6uns6FerWbgew4PR90pqIJyQKLjgRs0tb8NlS5r8yvIf18VulUSGuxCTWM9p6IA0gtzqVLBrV8UGvasnv4a9ZLa8+Lu3tryxrLG3tqv4t774rau9TUai1HyfU4MMzu/rExzXlRbMsQnoyd7bjdzSy9KZqKi0vfiRtrv26aLoWtmu6Nbe243F19nZJ9zc29rZ/DozCW+oB9edOf8SKbWgNT9tz88Yu+uvL+Lf9I4zAtf51gJiq8GXba+v9rmoqLS99ru3tfe5qKi0vbu5kQCuR+vMvXmvTBH12tvZ2Nl7Wtm0vfiRtrv26f7o/N7bjdzTy8WZqOX+v/hS67Iv1VoXBjN79yGLsoO8WMzzCLGfTK7RJiyzVfaYfi+flafO6Mze243c28vVmaiotL34ire3rN7o197bjcXL2dkn3N3o29nZJ+jF/uj83tuN3NPLxZmoqLS9+Ju9qqze243F1tzO3MzzCLGfTK7RJiyzVaq5u6yxu734q6y5rL21vbasq/bo10XlK/OR8MIQJhZtYdYBhsQOE+Wssb6xu7msvfi6ofi5tqH4qLmqrMddW13DQeWf7ypxQ5hW9AxpSMoAgX/d0aTPmI7JxqwLb1P74597DbdTwVEGIZO0Ld9z+ujaMMDmIIjRC8dJA8afiDPdNYahXPUz7nqPlI001d7R8l6QXi/V2dnd3djbWtnZ2IQB7qcZX40Bf0Fh6pojAA2pRqZ5ivibmeha2fro1d7R8l6QXi/V2dnZ7kGU9aBvNVRDBCuvQyquCq/olxnQ897Z3d3f2tnOxrCsrKir4vf3r79X0Gz4LxN09Pi3qG7n2ehUb5sXbeJ1LNfW2ErTafnO9qwN5NUDus5a2dje0fJekF4vu7zd2ehZKujy3vaYfi+flafQhujH3tuNxfvcwOjO+Lm2vPi7vaqssb6xu7mssbe2+KjoWtxj6Frbe3jb2tna2tna6NXe0XAEpvrtEv0NAdcOswx6/PvJL3l0ir20sbm2u734t7b4rLCxq/i7vaqnmXBAIQkSvkT8s8kIe2M8w/Ibx52mx5SziE6ZURysutPIW5lf61JZ0IboWtnJ3tuNxfjcWtnQ6FrZ3OiotL34m72qrLG+sbu5rLG3tviZrRHBqi2F1g2nh0Mq/dtijVeVhdUp3N7L2o2L6cvoyd7bjdzSy9KZqKiotL34ire3rPibmejGz9Xo7ujs6qywt6qxrKHpzujM3tuN3NvL1ZmoiHJSDQI8JAjR3+9ora35");
        private static int[] order = new int[] { 44,42,24,41,8,40,37,42,51,14,20,11,50,42,55,59,26,43,18,55,28,53,57,36,27,41,56,32,50,29,50,50,46,57,39,49,52,56,59,47,58,42,48,49,53,52,47,50,52,53,54,59,53,53,57,59,59,57,59,59,60 };
        private static int key = 216;
        public static readonly bool IsPopulated = true;
    }
}
