/*
 * Base element for database entries: a name, a guid, a random id and tags from its StringTag
 * component.
 */
using UnityEngine;
using thelab.mvc;
using System;

[Serializable]
public class MagitechElement : Model<MagiTech> {
	public string name;
	public string guid;
	public long id;

	public MagitechElement() {
		System.Random r = new System.Random(Guid.NewGuid().GetHashCode());
		id = (long)(r.NextDouble() * 268435455);
	}

	public StringTag tags {
		get { return GetComponent<StringTag>(); }
	}

}
