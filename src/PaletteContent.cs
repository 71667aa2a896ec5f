/*
 * Base class for a palette tab: Palette finds these on its GameObject, orders them by tabIndex and
 * labels them by tabName. It sets size before each DoContent call, and the focus and open hooks do
 * nothing unless overridden.
 */
using UnityEngine;

public abstract class PaletteContent : MonoBehaviour
{
	public int tabIndex;
	public string tabName;
	public string path;
	public Vector2 size;

	public abstract void DoContent();

	protected PaletteContent()
	{
	}

	public virtual void GotFocus()
	{
	}

	public virtual void LostFocus()
	{
	}

	public virtual void OpenedByUser()
	{
	}
}
