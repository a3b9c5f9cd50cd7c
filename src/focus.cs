/*
 * Sets the Vuforia camera to triggered autofocus at start, then switches to continuous autofocus
 * one second later.
 */
using Vuforia;
using UnityEngine;
using System.Collections;


public class focus : MonoBehaviour
{

    IEnumerator Start()
    {


        CameraDevice.Instance.SetFocusMode(CameraDevice.FocusMode.FOCUS_MODE_TRIGGERAUTO);
       
        yield return new WaitForSeconds(1f);
        CameraDevice.Instance.SetFocusMode(CameraDevice.FocusMode.FOCUS_MODE_CONTINUOUSAUTO);
        
    }

    void Update()
    {
    }
}
