/*
 * At Start, creates a 1024x1024 render texture with a 24-bit depth buffer and makes the camera
 * render into it and the RawImage display it.
 */
using UnityEngine;
using UnityEngine.UI;

namespace NewFit16 {
	public class Fit16CharactorDisplay2D : MonoBehaviour {
		public Camera renderCamera;
		public RawImage charactorDisplayImage;

		void Start () {
			// create render texture

			RenderTexture rt = new RenderTexture (1024, 1024, 24);
			charactorDisplayImage.texture = rt;
			renderCamera.targetTexture = rt;
		}

		void Update () {

		}
	}
}
