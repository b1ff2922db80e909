/*
 * Empty component; Build attaches it to the "arrow" object for arrowObj.
 */
using UnityEngine;

public class ArrowDirection : MonoBehaviour
{
}
