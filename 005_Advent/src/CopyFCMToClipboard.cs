/*
 * MonoBehaviour component with one public method whose body is empty.
 */
using UnityEngine;

public class CopyFCMToClipboard : MonoBehaviour
{
    public void CopyFCMTokenToClipboard()
    {
        
    }
}
