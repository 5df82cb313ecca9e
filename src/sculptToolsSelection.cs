using UnityEngine;

/// <summary>
/// The sculpting tool in use. Tools 3, 4 and 9 work from the vertices found at the stroke's first hit.
/// </summary>
public class sculptToolsSelection : MonoBehaviour
{
    public class Tool
    {
        public bool firstVerts;
    }

    public static int selectedToolIndex;

    /// <summary>
    /// What a tool button calls: the next stroke uses tool index.
    /// </summary>
    public void selectTool(int index)
    {
        selectedToolIndex = index;
    }

    public static Tool currentTool
    {
        get { return new Tool { firstVerts = selectedToolIndex == 3 || selectedToolIndex == 4 || selectedToolIndex == 9 }; }
    }
}
