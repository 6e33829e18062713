// Stand-in for the fracturing plug-in's fractured object (small working replacement: Explode detaches the chunks and pushes them)
using UnityEngine;

public class FracturedObject : MonoBehaviour
{
    /// <summary>
    /// Detaches every FracturedChunk child and gives it this object's velocity plus a push of
    /// force away from position.
    /// </summary>
    public void Explode(Vector3 position, float force)
    {
        Vector3 velocity = GetComponent<Rigidbody>().velocity;

        foreach (FracturedChunk chunk in GetComponentsInChildren<FracturedChunk>())
        {
            chunk.transform.parent = null;

            Rigidbody body = chunk.GetComponent<Rigidbody>();
            if (body == null)
            {
                body = chunk.gameObject.AddComponent<Rigidbody>();
            }
            body.isKinematic = false;
            body.velocity = velocity + (chunk.transform.position - position).normalized * force;
        }
    }
}
