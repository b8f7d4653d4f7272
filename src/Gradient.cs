/*
 * Colors each vertex of a UI graphic by its height, blending from bottomColor at the lowest vertex
 * to topColor at the highest; inactive effects and empty vertex lists are left unchanged.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;

[AddComponentMenu("UI/Effects/Gradient")]
public class Gradient : BaseVertexEffect
{
    [SerializeField]
    private Color32 topColor = Color.white;

    [SerializeField]
    private Color32 bottomColor = Color.black;

    public override void ModifyVertices(List<UIVertex> vertexList)
    {
        if (!IsActive())
            return;

        int count = vertexList.Count;

        if (count == 0)
            return;

        float bottomY = vertexList[0].position.y;
        float topY = vertexList[0].position.y;

        print("top: " + topY + " bottom: " + bottomY);
        // bottomY never exceeds topY, so a vertex above topY cannot also be below bottomY, and the
        // else-if misses nothing.
        for (int i = 1; i < count; i++)
        {
            float y = vertexList[i].position.y;
            if (y > topY)
            {
                topY = y;
            }
            else if (y < bottomY)
            {
                bottomY = y;
            }
        }

        float uiElementHeight = topY - bottomY;

        for (int i = 0; i < count; i++)
        {
            UIVertex uiVertex = vertexList[i];
            // With bottomY 10 and topY 50, a vertex at y 20 gets a blend factor of 0.25.
            uiVertex.color = Color32.Lerp(bottomColor, topColor, (uiVertex.position.y - bottomY) / uiElementHeight);
            vertexList[i] = uiVertex;
        }
    }
}
