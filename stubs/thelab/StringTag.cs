// Stand-in for thelab's StringTag helper component: a list of string tags on an object.
using System.Collections.Generic;
using UnityEngine;

public class StringTag : MonoBehaviour
{
	public List<string> tagList = new List<string>();
}
