/*
 * Names four states a camera shake can be in: fading in, fading out, sustained or inactive.
 */
namespace EZCameraShake
{
	public enum CameraShakeState
	{
		FadingIn,
		FadingOut,
		Sustained,
		Inactive
	}
}
