/*
 * An empty MonoBehaviour whose only member is a parameterless constructor; it adds no behaviour.
 */
using UnityEngine;


using System.Net.Security;

public class WindowsWebQuery : MonoBehaviour
{
    public WindowsWebQuery()
    {
    }
}
