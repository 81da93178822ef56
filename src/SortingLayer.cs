/*
 * Exposes a renderer sorting layer and order as serialized fields. It applies them to every
 * Renderer on the same object at Awake and whenever the inspector values change, in edit mode too.
 */
using System.Linq.Expressions;
using UnityEngine;

[ExecuteInEditMode]
[RequireComponent(typeof(Renderer))]
public class SortingLayer : MonoBehaviour
{
    [SerializeField, SortingLayerAttribute] string layerName = "Default";
    [SerializeField] int orderInLayer = 0;
    
    Renderer _renderer;

    void Awake()
    {
        LayerName = layerName;
        OrderInLayer = orderInLayer;
    }

    void OnValidate()
    {
        LayerName = layerName;
        OrderInLayer = orderInLayer;
    }

    public string LayerName
    {
        get 
        { 
            return layerName;
        }

        set
        {
            // The field is stored before being copied to the renderers, so the getter and the
            // renderers match.
            layerName = value;
            foreach(Renderer r in GetComponents<Renderer>()){
                r.sortingLayerName = layerName;
            }
        }
    }

    public int OrderInLayer
    {
        get
        {
            return orderInLayer;
        }

        set
        {
            orderInLayer = value;
            foreach(Renderer r in GetComponents<Renderer>()){
                r.sortingOrder = orderInLayer;
            }
        }
    }
}

/// <summary>
/// A member-less marker attribute applied to layerName.
/// </summary>
class SortingLayerAttribute : PropertyAttribute {}
