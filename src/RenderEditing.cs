/*
 * Builds collapsible sections in a panel: every child of contentHolder whose name starts with
 * "Sub" becomes a section whose header button toggles it between its original size and
 * subFoldedSize. Start collapses all sections, then opens the first.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class RenderEditing : MonoBehaviour
{
	private class Sub
	{
		public GameObject holder;
		public Button button;
		public GameObject icon;
		public Vector2 size;
		/// <summary>
		/// Flipped on each click of the header button; a folded section uses subFoldedSize and an
		/// icon mirrored vertically.
		/// </summary>
		public bool folded;
	}

	List<Sub> subsList = new List<Sub>();
	public GameObject contentHolder;
	Vector3 iconFliped = new Vector3(1, -1, 1);
	public Vector2 subFoldedSize;

	// Start is called before the first frame update
	void Start()
	{
		subsList = new List<Sub>();

		int
			iter = -1;
		for (int i = 0; i < contentHolder.transform.childCount; i++)
		{
			GameObject
				ch = contentHolder.transform.GetChild(i).gameObject;
			if (ch.name.StartsWith("Sub"))
			{
				// iter counts only the "Sub" children, so it indexes subsList and not the child
				// list.
				iter++;
				subsList.Add(new Sub());

				subsList[iter].holder = ch;
				subsList[iter].size = ch.GetComponent<RectTransform>().sizeDelta;
				subsList[iter].button = ch.transform.GetChild(0).GetComponent<Button>();
				subsList[iter].icon = subsList[iter].button.transform.GetChild(1).gameObject;
				// Copying into a local gives each listener its own index; capturing iter would
				// make every button use its final value.
				int
					idx = iter;
				subsList[iter].button.onClick.AddListener
				(
					() => { fold(idx); }
				);
			}
		}

		// No section has index -1, so every section is folded; fold(0) then opens the first.
		fold(-1, true);
		fold(0);
	}

	/// <summary>
	/// Toggles the section at index and leaves the others unchanged unless foldAll is true, in
	/// which case every other section is folded.
	/// </summary>
	void fold(int index, bool foldAll = false)
	{
		for (int i = 0; i < subsList.Count; i++)
		{
			if (i == index)
			{
				subsList[index].folded = !subsList[index].folded;
				subsList[i].holder.GetComponent<RectTransform>().sizeDelta =
					subsList[index].folded ? subFoldedSize : subsList[i].size;
				subsList[i].icon.transform.localScale =
					subsList[index].folded ? iconFliped : Vector3.one;
			}
			else
			{
				if (foldAll)
				{
					subsList[i].holder.GetComponent<RectTransform>().sizeDelta = subFoldedSize;
					subsList[i].folded = true;
					subsList[i].icon.transform.localScale =
						iconFliped;
				}
			}
		}
	}
}
