/*
 * Keeps, on each box, a flat list of every box stacked on it directly or indirectly. Both update
 * methods edit this box's list, then repeat on the parent's Box, so each Box ancestor gains or
 * loses the whole moved stack.
 */
using UnityEngine;

public class Box : MonoBehaviour
{
	//Public variables for the editor
    public BoxType Type;

    public Transform[] ChildBoxes = new Transform[0];

    //Add relations to child boxes to all boxes this box  is inside
    public void AddChildBox(Transform childBox)
    {
        Box childBoxBox = childBox.GetComponent<Box>();

        // Keeps existing entries, then the added box, then its own load. Example: [A] plus B
        // carrying [C] gives [A, B, C].
        Transform[] newArray =
            new Transform[ChildBoxes.Length + 1 + childBoxBox.ChildBoxes.Length];

        for (int i = 0; i < ChildBoxes.Length; i++)
        {
            newArray[i] = ChildBoxes[i];
        }

        newArray[ChildBoxes.Length] = childBox;

        for (int i = 0; i < childBoxBox.ChildBoxes.Length; i++)
        {
            newArray[ChildBoxes.Length + 1 + i] = childBoxBox.ChildBoxes[i];
        }

        ChildBoxes = newArray;

        // Needs a parent transform; a parent without a Box ends the walk upward.
        Box up = transform.parent.GetComponent<Box>();

        if (up != null)
        {
            up.AddChildBox(childBox);
        }
    }
    //Remove relations to this box in all boxes this box is inside (and their's too if inside of line)
    public void RemoveChildBox(Transform childBox)
    {
        if (ChildBoxes.Length == 0)
            return; 

        // A lone entry is taken to be the removed box, so the list empties and the filtering below
        // keeps nothing.
        if (ChildBoxes.Length == 1)
        {
            ChildBoxes = new Transform[0];
        }

        Box childBoxBox = childBox.GetComponent<Box>();

        // Here the removed box and its load make up the whole list.
        if(ChildBoxes.Length == childBoxBox.ChildBoxes.Length + 1)
        {

            ChildBoxes = new Transform[0];
        }

        Transform[] newArray =
            new Transform[ChildBoxes.Length];

        int counter = 0;

        for (int i = 0; i < ChildBoxes.Length; i++)
        {
            bool save = true;

            if (ChildBoxes[i] == childBox)
            {
                save = false;
            }
            else
            {
                for(int x = 0; x < childBoxBox.ChildBoxes.Length;x++)
                {
                    if(ChildBoxes[i] == childBoxBox.ChildBoxes[x])
                    {
                        save = false;
                    }
                }
            }

            if (save)
            {
                // Kept entries stay at their old index, leaving nulls where removed ones were.
                newArray[i] = ChildBoxes[i];
                counter++;
            }
        }

        ChildBoxes = new Transform[counter];
        counter = 0;

        // Compacts the gaps. Example: [A, B, C] minus B carrying [C] leaves [A, null, null], then
        // [A].
        for(int i = 0; i < newArray.Length; i++)
        {
            if(newArray[i] != null)
            {
                ChildBoxes[counter] = newArray[i];
                counter++;
            }
        }
        
        Box up = transform.parent.GetComponent<Box>();

        if (up != null)
        {
            up.RemoveChildBox(childBox);
        }
    }
    //Getters
    public Vector3 GetCenter()
    {
        // CenterFix raises the position by half the mesh height.
        return transform.position + Type.CenterFix;
    }
}
