/*
 * Contract for a panel that keeps a fixed preview size, rebuilds the preview when the file
 * changes, and draws it in each GUI pass.
 */
using UnityEngine;

public interface FilePreviewPanel {
	// Stay at the same preferred size; no matter what
	Vector2 GetFilePreviewSize();
	
	// Called when the current file has changed, so we can update the preview rendering
	void PrepareFilePreview(string filepath);

	// Called every frame for GUI drawing during the GUI update phase, inside the Panel Frame
	void DrawFilePreview(Rect bounds);
}
