/*
 * Empty component with no behaviour of its own.
 */
using UnityEngine;

public class TopStarsContentController : MonoBehaviour {
}
