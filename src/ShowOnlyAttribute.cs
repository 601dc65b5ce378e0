/*
 * Empty marker attribute deriving from PropertyAttribute, with no data of its own.
 */
using UnityEngine;

public class ShowOnlyAttribute : PropertyAttribute
{

}
