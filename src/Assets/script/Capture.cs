/*
 * Saves a camera's rendered image to disk. Both Take overloads render the camera once into a
 * temporary screen-sized RenderTexture, make it active and copy pixels into a new Texture2D. They
 * then restore the camera's target and the active RenderTexture, release the temporary texture,
 * and write PNG or JPG bytes. The first reads a given rect; the second reads the camera's viewport
 * area.
 */
using UnityEngine;
using System.IO;
using UnityEngine.SceneManagement;

public class Capture : MonoBehaviour {
	public enum Format {
		PNG,
		JPG
	};

	public void Take(Camera targetCamera, Rect rect, string filePath, bool alpha, Format format = Format.PNG) {
		// テンポラリRenderTextureの取得
		RenderTexture tempRenderTexture = RenderTexture.GetTemporary(Screen.width, Screen.height, 24, RenderTextureFormat.ARGB32);

		// 元のカメラの描画ターゲットの取得
		RenderTexture savedRenderTexture = targetCamera.targetTexture;
		// Both are kept so the camera and the global render target can be put back after the
		// capture.
		RenderTexture savedActiveRenderTexture = RenderTexture.active;

		// デフォルトフレームバッファの描画対象設定（テンポラリRenderTexture）
		targetCamera.targetTexture = tempRenderTexture;

		// 描画
		targetCamera.Render ();
		// ReadPixels copies from RenderTexture.active, so it must point at the freshly rendered
		// texture.
		RenderTexture.active = tempRenderTexture;

		// テクスチャの作成
		TextureFormat fmt = (alpha) ? TextureFormat.RGBA32 : TextureFormat.RGB24;
		// The size is rect rounded up, e.g. 100.2 x 50 gives 101 x 50; alpha picks RGBA32,
		// otherwise RGB24.
		Texture2D texture = new Texture2D(Mathf.CeilToInt(rect.width), Mathf.CeilToInt(rect.height), fmt, false);

		// rect is in pixels from the lower left of the active texture, and is copied to the
		// texture's origin.
		texture.ReadPixels(rect, 0, 0);
		texture.Apply();

		// Restore
		RenderTexture.active = savedActiveRenderTexture;
		// Restoring before the release leaves neither the camera nor RenderTexture.active pointing
		// at the released texture.
		targetCamera.targetTexture = savedRenderTexture;

		// RenderTextureを開放
		RenderTexture.ReleaseTemporary (tempRenderTexture);
		// The extension is appended here, so filePath is passed without one.
		if (format == Format.PNG) {
			filePath += ".png";
			File.WriteAllBytes (filePath, texture.EncodeToPNG ());
		} else {
			filePath += ".jpg";
			File.WriteAllBytes (filePath, texture.EncodeToJPG ());
		}
		Destroy(texture);
	}

	/// <summary>
	/// Example: a camera covering the top half of a 1920x1080 screen gives lower left (0,540) and
	/// upper right (1920,1080). That makes width 1920, height 540 and y 540.
	/// </summary>
	public void Take(Camera targetCamera, string filePath, bool alpha, Format format = Format.PNG) {
		// Viewport座標が原点(左下)からどれだけの位置にあるかを獲得
		Vector2 viewportLowerLeft	= targetCamera.ViewportToScreenPoint(Vector3.zero);
		//Viewport座標が右上からどれだけの位置にあるかを獲得
		Vector2 viewportUpperRight	= targetCamera.ViewportToScreenPoint(Vector3.one);
		//Rectの幅
		int width  = Mathf.CeilToInt(viewportUpperRight.x - viewportLowerLeft.x);
		//Rectの高さ
		int height = Mathf.CeilToInt(viewportUpperRight.y - viewportLowerLeft.y);
		//ReadPixelsも画面左下を(0, 0)としているので
		int y = Mathf.FloorToInt(viewportLowerLeft.y);

		TextureFormat fmt = (alpha) ? TextureFormat.RGBA32 : TextureFormat.RGB24;

		// テンポラリRenderTextureの取得
		RenderTexture tempRenderTexture = RenderTexture.GetTemporary(Screen.width, Screen.height, 24, RenderTextureFormat.ARGB32);

		// 元のカメラの描画ターゲットの取得
		RenderTexture savedRenderTexture = targetCamera.targetTexture;
		RenderTexture savedActiveRenderTexture = RenderTexture.active;

		// デフォルトフレームバッファの描画対象設定（テンポラリRenderTexture）
		targetCamera.targetTexture = tempRenderTexture;

		// 描画
		targetCamera.Render ();
		RenderTexture.active = tempRenderTexture;

		Texture2D texture = new Texture2D(width, height, fmt, false);
		// x is passed unrounded, while y is floored and the size is rounded up.
		texture.ReadPixels(new Rect(viewportLowerLeft.x, y, width, height), 0, 0);
		texture.Apply ();

		// Restore
		RenderTexture.active = savedActiveRenderTexture;
		targetCamera.targetTexture = savedRenderTexture;

		// RenderTextureを開放
		RenderTexture.ReleaseTemporary (tempRenderTexture);
		if (format == Format.PNG) {
			filePath += ".png";
			File.WriteAllBytes(filePath, texture.EncodeToPNG());
		} else {
			filePath += ".jpg";
			File.WriteAllBytes(filePath, texture.EncodeToJPG());
		}
		// Each call creates its own Texture2D and destroys it after writing.
		Destroy(texture);
	}
}
