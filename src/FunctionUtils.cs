/*
 * Runs an action after a delay in seconds, as a coroutine on the FunctionUtils found in the scene.
 * getInstance caches the first one it finds.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class FunctionUtils : MonoBehaviour {
    public static FunctionUtils instance;

    public static FunctionUtils getInstance()
    {
        if(instance == null)
            instance = FindObjectOfType<FunctionUtils>();

        return instance;
    }

    public void delayed(System.Action function, float delay)
    {
        StartCoroutine(runDelayed(function, delay));
    }

    IEnumerator runDelayed(System.Action function, float delay)
    {
        yield return new WaitForSeconds(delay);
        function();
    }
}
