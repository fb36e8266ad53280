/*
 * Queries the assets list by linear search. Each query returns the first match or all matches by
 * GUID, tags, name or runtime type, cast to the requested type. Tag lookups read each element's
 * StringTag component. Create finds a template by GUID and instantiates a copy of it under the
 * template's name.
 */
using UnityEngine;
using System.Collections.Generic;
using thelab.mvc;
using System;

public class GameDatabaseModel : Model<MagiTech> {
	public List<MagitechElement> assets;

	void Awake() {
	}

	///------ Database Query Code
	public T FindByGUID<T>(string p_guid) where T : MagitechElement {
		for (int i = 0; i < this.assets.Count; i++) {
			if (this.assets[i].guid != p_guid) continue;
			return (T)this.assets[i];
		}
		Log("FindByGUID [" + p_guid + "] not found!");
		return null;
	}

	public MagitechAsset FindByGUID(string p_guid) {
		return FindByGUID<MagitechAsset>(p_guid);
	}

	public T FindByTags<T>(params string[] p_tags) where T : MagitechElement {
		return this.FindByTags<T>(false, p_tags);
	}

	/// <summary>
	/// An element matches when its tag list holds every requested tag, and with p_exact its tag
	/// count must also equal the request length. Requesting {"village"} matches an element tagged
	/// "village" and "hard" unless exact. An empty request matches the first element, or with
	/// p_exact the first element that has no tags.
	/// </summary>
	public T FindByTags<T>(bool p_exact, params string[] p_tags) where T : MagitechElement {
		string[] v_list = p_tags;
		for (int i = 0; i < this.assets.Count; i++) {

			MagitechElement element = this.assets[i];
			List<string> asset_tags = element.tags.tagList;
			if ( p_exact && v_list.Length != asset_tags.Count) continue;
			bool isFound = true;
			for (int j = 0; j < v_list.Length; j++){
				if (asset_tags.IndexOf(v_list[j]) < 0) {
					isFound = false;
					break;
				}
			}
			if (isFound) return (T)element;
		}

		return null;
	}

	public List<T> FindAllByTags<T>(params string[] p_tags) where T : MagitechElement {
		return this.FindAllByTags<T>(false, p_tags);
	}

	/// <summary>
	/// Uses the same matching rule as the single-result version but collects every match in list
	/// order; no match gives an empty list.
	/// </summary>
	public List<T> FindAllByTags<T>(bool p_exact, params string[] p_tags) where T : MagitechElement {
		List<T> list = new List<T>();
		string[] v_list = p_tags;

		for (int i = 0; i < this.assets.Count; i++) {
			MagitechElement element = this.assets[i];
			List<string> asset_tags = element.tags.tagList;
			if ( p_exact && v_list.Length != asset_tags.Count) continue;
			bool isFound = true;
			for (int j = 0; j < v_list.Length; j++){
				if (asset_tags.IndexOf(v_list[j]) < 0) {
					isFound = false;
					break;
				}
			}
			if (isFound) list.Add((T)element);
		}
		return list;
	}

	/// <summary>
	/// Uses an is test, so elements of subclasses of T are included and no other element is cast.
	/// </summary>
	public List<T> FindByType<T>() where T : MagitechElement {
		List<T> list=new List<T>();
		for (int i=0; i<this.assets.Count; i++) {
			if (this.assets[i] is T) {
				list.Add((T)this.assets [i]);
			}

		}
		return list;
	}

	public T FindByName<T>(string p_name) where T : MagitechElement {
		for (int i = 0; i < this.assets.Count; i++) {
			if (this.assets[i].name == p_name) return (T)this.assets[i];
		}
		return null;
	}

	public MagitechAsset FindByName(string p_name) {
		return FindByName<MagitechAsset>(p_name);
	}

	public MagitechElement Create(string p_guid) {
		return Create<MagitechElement>(p_guid);
	}

	public T Create<T>(string p_guid) where T : MagitechElement {
		T template = FindByGUID<T>(p_guid);
		// Unity's bool conversion of an object is false for null or destroyed objects.
		if(template) {
			string name = template.name;
			// Unity names instantiated copies with a "(Clone)" suffix, so the template's name is
			// put back.
			template = GameObject.Instantiate<T>(template);
			template.gameObject.name = name;
			return template;
		}
		return null;
	}
}
