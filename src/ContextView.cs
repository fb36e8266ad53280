/*
 * Collects the child context panels and shows its canvas group while one of them is current.
 * Context.Open calls OnOpen to set it. Close hides the group, culls after 0.3 s and closes the
 * current context.
 */
using thelab.mvc;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
public class ContextView : ScreenView
{
	public List<Context>	contexts;
	public Context			current;
	public bool				active{get{return current != null;}}
	private CanvasGroup group;
	void Awake()
	{
		contexts = new List<Context>(GetComponentsInChildren<Context>());
		group = transform.GetComponent<CanvasGroup>();

		group.alpha = 0;
		group.blocksRaycasts = group.interactable = false;
		// The view starts hidden and culls after about one 30 fps frame.
		Cull(true, 0.033333335f);
	}
	public Context GetContext(ContextType p_type)
	{
		return contexts.Find((Context it)=>{return it.type == p_type;});
	}
	public void OnOpen(Context p_context)
	{
		current = p_context;
		group.alpha = 1;
		group.blocksRaycasts = group.interactable = true;
		Cull(false);
	}
	public void Close()
	{
		group.alpha = 0;
		group.blocksRaycasts = group.interactable = false;
		Cull(true, 0.3f);
		if(current)
		{
			// Context.Close does not clear this field, so it is cleared here.
			current.Close();
			current = null;
		}
	}
	
}
