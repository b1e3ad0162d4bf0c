/*
 * A component with no members; adding it gives the title object no behavior.
 */
using UnityEngine;

public class TitleModel : MonoBehaviour
{
}
