/*
 * Runs tag searches over scene objects. A ScriptableObject holds a list of search conditions, and
 * RunSearchQuery collects every found TaggableObject that satisfies all of them into
 * searchResults, logging each hit. For each condition, SetComparableValue fills a temporary
 * TagElement with the searched value, and CheckValueMatch tests it against the object's tags; Is
 * needs a matching tag and IsNot needs none. Conditions combine with AND, and the first failing
 * one ends the checks for that object.
 */
using System.Collections.Generic;
using UnityEngine;

public class TagGroup : ScriptableObject
{
    public List<SearchParameters> searchParametersList = new List<SearchParameters>();
    public List<TaggableObject> searchResults = new List<TaggableObject>();
    public List<TagElement> tagElementList = new List<TagElement>();

    public void AddNewTag()
    {
        tagElementList.Add(new TagElement());
    }

    public void AddSearchCondition()
    {
        searchParametersList.Add(new SearchParameters());
    }

    public void RemoveSearchCondition(int i)
    {

    }

    public void RunSearchQuery()
    {
        // Results are rebuilt from scratch on each run, so entries from an earlier query never
        // remain.
        searchResults.Clear();

        // Object.FindObjectsOfType returns only active objects in loaded scenes.
        TaggableObject[] taggableObjects = FindObjectsOfType(typeof(TaggableObject)) as TaggableObject[];
        List<TaggableObject> objectsList = new List<TaggableObject>();

        for (int a = 0; a < taggableObjects.Length; a++)
        {
            objectsList.Add(taggableObjects[a]);
        }

        for (int a = 0; a < objectsList.Count; a++)
        {
            // Query starts true, so an empty condition list lets every object through; a failed
            // condition sets hasFoundFailTags and stops the loop, leaving Query false.
            bool Query = true;
            bool hasFoundFailTags = false;

            for (int i = 0; i < searchParametersList.Count; i++)
            {
                // A fresh element is made per condition, so only the field for the searched value
                // is meaningful.
                TagElement te = new TagElement();
                SetComparableValue(searchParametersList[i], searchParametersList[i].searchValue, te);

                switch (searchParametersList[i].searchBoolean)
                {
                    case SearchParameters.SearchBooleans.Is:

                        if (CheckValueMatch(objectsList[a], searchParametersList[i].searchValue, te))
                        {
                            Query = true;
                        }
                        else
                        {
                            Query = false;
                            hasFoundFailTags = true;
                        }

                        break;

                    case SearchParameters.SearchBooleans.IsNot:

                        if (!CheckValueMatch(objectsList[a], searchParametersList[i].searchValue, te))
                        {
                            Query = true;
                        }
                        else
                        {
                            Query = false;
                            hasFoundFailTags = true;
                        }

                        break;
                }

                if (hasFoundFailTags)
                {
                    break;
                }
            }

            // Contains stops one object from being listed twice.
            if (Query && !searchResults.Contains(objectsList[a]))
            {
                searchResults.Add(objectsList[a]);
            }
        }

        for (int i = 0; i < searchResults.Count; i++)
        {
            // Passing the gameObject as context lets a click on the console entry highlight that
            // object.
            Debug.Log(searchResults[i].name + "\n" + searchResults[i].GetTags(), searchResults[i].gameObject);
        }

        // The warning comes after logging, so an empty result produces only this warning.
        if (searchResults.Count == 0)
        {
            Debug.LogWarning("No Matches");
            return;
        }
    }

    /// <summary>
    /// Copies the searched value from the condition into the one matching field of ele; other
    /// fields keep the constructor defaults.
    /// </summary>
    private void SetComparableValue(SearchParameters sp, SearchParameters.SearchValues val, TagElement ele)
    {
        switch (val)
        {
            case SearchParameters.SearchValues.ID:
                ele.id = sp.searchInt;
                break;

            case SearchParameters.SearchValues.Color:
                ele.color = sp.searchColor;
                break;

            case SearchParameters.SearchValues.Name:
                ele.elementName = sp.searchString;
                break;
        }
    }

    private bool CheckValueMatch(TaggableObject obj, SearchParameters.SearchValues val, TagElement compareableValue)
    {
        // The result stays false for an object with no tags; each loop below breaks on the first
        // matching tag, so a true result means some tag matches.
        bool hasMatch = false;

        switch (val)
        {
            case SearchParameters.SearchValues.ID:

                for (int i = 0; i < obj.tags.Count; i++)
                {
                    hasMatch = false;
                    bool hasFoundValue = false;

                    if (obj.tags[i].id == compareableValue.id)
                    {
                        hasMatch = true;
                        hasFoundValue = true;
                    }

                    if (hasFoundValue)
                    {
                        break;
                    }
                }

                break;

            case SearchParameters.SearchValues.Name:

                for (int i = 0; i < obj.tags.Count; i++)
                {
                    hasMatch = false;
                    bool hasFoundValue = false;

                    // The name comparison is ordinal and case-sensitive.
                    if (obj.tags[i].Name == compareableValue.Name)
                    {
                        hasMatch = true;
                        hasFoundValue = true;
                    }

                    if (hasFoundValue)
                    {
                        break;
                    }
                }

                break;

            case SearchParameters.SearchValues.Color:

                for (int i = 0; i < obj.tags.Count; i++)
                {
                    hasMatch = false;
                    bool hasFoundValue = false;

                    // Only tags with hasColor count, and colors are compared as RGB hex strings,
                    // so alpha is ignored and channels match at 8-bit precision, e.g. red (1,0,0)
                    // gives FF0000.
                    if (obj.tags[i].hasColor && ColorUtility.ToHtmlStringRGB(obj.tags[i].color) == ColorUtility.ToHtmlStringRGB(compareableValue.color))
                    {
                        hasMatch = true;
                        hasFoundValue = true;
                    }

                    if (hasFoundValue)
                    {
                        break;
                    }
                }

                break;
        }

        return hasMatch;
    }
}

[System.Serializable]
public class SearchParameters
{
    public enum SearchValues {ID, Name, Color };
    public SearchValues searchValue;

    public enum SearchBooleans {Is, IsNot };
    public SearchBooleans searchBoolean;
    public int searchInt;
    public string searchString;
    public Color searchColor;

    public SearchParameters()
    {
        searchColor = Color.black;
    }
}
