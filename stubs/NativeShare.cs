// Stand-in for the NativeShare plugin component: sharing logs one line.
using System;
using UnityEngine;

public class NativeShare : MonoBehaviour
{
    public void Share(string body, string filePath, string subject)
    {
        Console.WriteLine("[NativeShare] " + body + (string.IsNullOrEmpty(filePath) ? "" : " file " + filePath) + (string.IsNullOrEmpty(subject) ? "" : " subject " + subject));
    }
}
