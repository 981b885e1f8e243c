using DralaLio;
using UnityEngine;
using UnityEngine.Serialization;
using UnityEngine.UI;

namespace DralaLio.UI
{
    public class ModifierToggle : MonoBehaviour
    {
    }
}
