/*
 * Applies fixed render queue values to this renderer's shared materials once, at Start.
 */
using UnityEngine;

/**
 * Sets the render order for transparent objects
 * Attach to Renderer children
 */
[AddComponentMenu("Effects/SetRenderQueue")]
[RequireComponent(typeof(Renderer))]
public class SetRenderQueue : MonoBehaviour
{	
    public int[] queues;
	public int queue = 1;
	
    protected void Start()
    {
        if(!GetComponent<Renderer>() || !GetComponent<Renderer>().sharedMaterial || queues == null) 
			return;
 
        // Shared materials are edited, so every renderer using them changes too. queues[0], when
        // present, overrides queue for the first material, and nothing is applied unless queues is
        // assigned.
        GetComponent<Renderer>().sharedMaterial.renderQueue = queue;
        for(int i = 0; i < queues.Length && i < GetComponent<Renderer>().sharedMaterials.Length; i++)
            GetComponent<Renderer>().sharedMaterials[i].renderQueue = queues[i];
    }
}
