// Stand-in for the fracturing plug-in's chunk (small working replacement: marks a piece of a fractured object)
using UnityEngine;

public class FracturedChunk : MonoBehaviour
{
}
