/*
 * Pushes a serialized sorting layer name and order onto the particle system's renderer so
 * particles draw in chosen 2D layers. Start applies the stored values, in the editor as well as in
 * play, and each property setter applies a new value at once.
 */
using UnityEngine;

[ExecuteInEditMode]
public class ParticleSortingLayer : MonoBehaviour
{
    [SerializeField]
    string sortingLayerName;

    [SerializeField]
    int sortingOrder;

    public string SortingLayerName { get { return sortingLayerName; } set {
            sortingLayerName = value;
            GetComponent<ParticleSystem>().GetComponent<Renderer>().sortingLayerName = sortingLayerName;
        }
    }

    public int SortingOrder { get { return sortingOrder; } set {
            sortingOrder = value;
            GetComponent<ParticleSystem>().GetComponent<Renderer>().sortingOrder = sortingOrder;
        }
    }

    // Use this for initialization
    void Start ()
    {
        GetComponent<ParticleSystem>().GetComponent<Renderer>().sortingLayerName = sortingLayerName;
        GetComponent<ParticleSystem>().GetComponent<Renderer>().sortingOrder = sortingOrder;
    }
}
