/*
 * Empty MonoBehaviour that declares no fields, methods or behaviour of its own.
 */
using DralaLio;
using UnityEngine;
using UnityEngine.UI;

namespace DralaLio.UI
{
    public class ModifierToggle : MonoBehaviour
    {
    }
}
