/*
 * Marker attribute with no data, derived from Unity's PropertyAttribute.
 */
using UnityEngine;


namespace RenreLor
{
	public class ReadOnlyAttribute : PropertyAttribute
	{
	}
}
