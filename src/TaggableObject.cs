/*
 * A component that holds an object's tag list and a TagGroup reference. GetTags formats one line
 * per tag, e.g. "Tag 1 || ID: 0 || Name: Default || Color(HEX): FFFFFF" for a default tag.
 */
using System.Collections.Generic;
using UnityEngine;

public class TaggableObject : MonoBehaviour 
{
    public List<TagElement> tags = new List<TagElement>();
    public TagGroup tagGroup;

    public void AddTagElement()
    {
        tags.Add(new TagElement());
    }

    public string GetTags()
    {
        string infoReturn = "";

        for(int i = 0; i < tags.Count; i++)
        {
            infoReturn += "Tag " + (i+1) +" || ID: " + tags[i].ID + " || Name: " + tags[i].elementName + " || Color(HEX): "
                    + ColorUtility.ToHtmlStringRGB(tags[i].Color) + "\n";
        }

        return infoReturn;
    }
}
