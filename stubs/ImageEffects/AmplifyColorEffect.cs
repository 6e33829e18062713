// Stand-in for the renderer's colour grading effect (plain: a component with nothing but enabled)
using UnityEngine;

public class AmplifyColorEffect : MonoBehaviour
{
}
