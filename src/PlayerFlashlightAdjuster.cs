/*
 * Dims the spotlight while a camera ray hits something within 1.3 units and brightens it
 * otherwise, changing by speedOfIntensityChange per second and staying between decreasedIntensity
 * and defaultIntensity.
 */
using UnityEngine;

public class PlayerFlashlightAdjuster : MonoBehaviour
{
    private const float rayCastLength = 1.3f;

    public Transform cameraTransform;
    public Light     spotlight;

    public float defaultIntensity;
    public float decreasedIntensity;
    public float speedOfIntensityChange;

    private void Update()
    {
        var isCloseToObject = Physics.Raycast(new Ray(cameraTransform.position, cameraTransform.forward), rayCastLength);

        spotlight.intensity = Mathf.Clamp(
            isCloseToObject
                ? spotlight.intensity - speedOfIntensityChange * Time.deltaTime
                : spotlight.intensity + speedOfIntensityChange * Time.deltaTime,
            decreasedIntensity,
            defaultIntensity
        );
    }
}
