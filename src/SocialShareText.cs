/*
 * Reads every template element from a Resources XML asset; GenerateText then picks one at random
 * and sets Text from it. A template with neither '%' nor '$' is used as is. A template with '%',
 * and no '$' on either side of its first '%', has the distance placed there. In every other case
 * Text keeps its previous value.
 */
using UnityEngine;
using System.Collections.Generic;
using System;
using System.Xml;
using System.IO;

public class SocialShareText
{
    private List<string> _templateStrings;
    private const char DISTANCE_DELIM = '%';
    private const char POINT_DELIM = '$';
    private string _text;

    /// <summary>
    /// Throws if the resource is missing, since textAsset would be null.
    /// </summary>
    public SocialShareText(string fileName)
    {
        _templateStrings = new List<string>();
        TextAsset textAsset = (TextAsset)Resources.Load(fileName);
        var stringReader = new StringReader(textAsset.text);
        using (XmlReader reader = XmlReader.Create(stringReader))
        {
            while (reader.ReadToFollowing("template"))
            {
                // ReadString returns the element's text content, and templates keep their file
                // order.
                _templateStrings.Add(reader.ReadString());
            }
        }
    }

    /// <summary>
    /// sets text given a passed in distance.
    /// </summary>
    public void GenerateText(double distance)
    {
        // With int bounds, Random.Range excludes the upper bound, so any template index can come
        // up; with no templates the list access throws.
        int templateIndex = UnityEngine.Random.Range(0, _templateStrings.Count);
        string[] split = _templateStrings[templateIndex].Split(DISTANCE_DELIM);
        if (split.Length > 1)
        {
            string[] points = split[0].Split(POINT_DELIM);
            if (points.Length > 1)
            {
            }
            else
            {
                points = split[1].Split(POINT_DELIM);
                if (points.Length > 1)
                {
                }
                else
                {
                    // Example: template "You ran %km" with distance 5.2 gives "You ran 5.2 km".
                    _text = split[0] + distance + " " + split[1];
                }
            }
        }
        else
        {
            string[] points = split[0].Split(POINT_DELIM);
            if (points.Length > 1)
            {

            }
            else
            {
                _text = _templateStrings[templateIndex];
                return;
            }
        }
    }

    public string Text { get { return _text; } }
}
