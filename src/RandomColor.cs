/*
 * Picks a random RGB color once on Awake, paints ImageToColor with it, stores it in GeneratedColor
 * and exposes the component through the static Instance.
 */
using UnityEngine;
using UnityEngine.UI;

public class RandomColor : MonoBehaviour
{
    public Image ImageToColor;
    public Animator animator;

    public Color GeneratedColor;

    public static RandomColor Instance;

    private void Awake()
    {
        float r = Random.Range(0f, 1f);
        float g = Random.Range(0f, 1f);
        float b = Random.Range(0f, 1f);

        GeneratedColor = new Color(r, g, b);

        animator.enabled = false;

        ImageToColor.color = GeneratedColor;

        animator.enabled = true;

        Instance = this;
    }
}
