/*
 * Saves PNG screenshots when K is pressed or CaptureScreenshot is called, and on every frame while
 * V is held. Update clears the request flag and gets the next numbered path from uniqueFilename.
 */
using UnityEngine;
using System.IO;

public class ScreenshotCapture : MonoBehaviour {
	
	public string folder;
	int counter = 0;
	bool captureScreenshot = false;
	bool captureVideo = false; 
	public int superFactor = 2;
	private string uniqueFilename() {
		string f;
		if (folder == null || folder.Length == 0) {
			folder = Application.dataPath;
			if (Application.isEditor)
			{
				string d = folder+"/..";
				folder = Path.GetFullPath(d);
			}
			folder += "/screenshots";
			
			Directory.CreateDirectory(folder);
			
			string pattern = "screen_*.png";
			// Numbering resumes after the screen_*.png files already in the folder, so with three
			// present the next file is screen_3.png. This runs only while folder is empty.
			counter = Directory.GetFiles(folder, pattern).Length;
		}
		f = string.Format("{0}/screen_{1}.png", folder, counter);
		counter++;
		return f;
	}

	public void CaptureScreenshot()
	{
		captureScreenshot = true;
	}
	
	void Update() {
		captureScreenshot |= Input.GetKeyDown("k");
		captureVideo = Input.GetKey("v");
		
		
		if (captureScreenshot || captureVideo) {	
			captureScreenshot = false;

			string filename = uniqueFilename();
			
			Application.CaptureScreenshot(filename, 2);
		}
	}
}
