// Stand-in for the EZ GUI library: panels and the panel manager; a transition completes at once.
using UnityEngine;

public class UIPanel : MonoBehaviour
{
	public Vector3 inPosition;	// stand-in only: local position when brought in (set by the host's scene)
	public Vector3 outPosition;	// stand-in only: local position when dismissed

	// "Bring In Forward", "Dismiss Back", ...
	public void StartTransition(string transName)
	{
		if (transName.StartsWith("Bring In"))
			BringIn();
		else if (transName.StartsWith("Dismiss"))
			Dismiss();
	}

	public void BringIn()
	{
		gameObject.SetActive(true);
		transform.localPosition = inPosition;
	}

	public void Dismiss()
	{
		transform.localPosition = outPosition;
	}
}

// The panels are the manager's children, found by name.
public class UIPanelManager : MonoBehaviour
{
	public UIPanel initialPanel;	// brought in when the scene starts
	UIPanel currentPanel;

	void Start()
	{
		if (initialPanel != null)
			BringIn(initialPanel.name);
	}

	public void BringIn(string panelName)
	{
		UIPanel panel = null;
		for (int i = 0; i < transform.childCount; i++) {
			GameObject child = transform.GetChild(i).gameObject;
			if (child.name == panelName)
				panel = child.GetComponent<UIPanel>();
		}
		if (panel == null)
			return;
		if (currentPanel != null && currentPanel != panel)
			currentPanel.Dismiss();
		panel.BringIn();
		currentPanel = panel;
	}

	public void BringInImmediate(string panelName)
	{
		BringIn(panelName);
	}

	public void DismissImmediate()
	{
		if (currentPanel != null)
			currentPanel.Dismiss();
		currentPanel = null;
	}
}
