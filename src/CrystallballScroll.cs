/*
 * Runs a snapping horizontal carousel. Load waits 0.05 seconds, collects the content's children
 * and spaces them m_distance apart. Once it has run, each frame finds the child nearest the center
 * marker, scales it to full size and the others to 0.8, and reports its index to the chart
 * controller. When not dragging, the panel eases toward that child. Drag events pause the easing
 * and keep updating the nearest index.
 */
using UnityEngine;
using System.Collections;

using UnityEngine.EventSystems;
using UnityEngine.UI;
using System.Linq;
using thelab.mvc;
using DG.Tweening;

public class CrystallballScroll : View<MagiTech>, IBeginDragHandler, IEndDragHandler, IDragHandler {
	
	public RectTransform panel;
	
	public RectTransform center;
	
	private bool dragging = false;
	
	private float[] distance;

	private int minButtonNum;
	
	private Transform[] bttn;
	
	public int m_distance;

	public bool isLoad;
	
	public IEnumerator Load(){
		
		yield return new WaitForSeconds(0.05f);
		
		Transform content = transform.FindChild ("Viewport/Content");
		bttn = new Transform[content.childCount];
		
		for (int i =0; i <content.childCount; i++) {
			bttn [i] = content.GetChild (i);
		}
		
		distance = new float[bttn.Length];
		
		SetDistance ();
		
		isLoad = true;
	}
	
	void Update () {
		// isLoad is checked first because bttn stays null until Load has run.
		if (isLoad && bttn.Length > 0) {
			
			CalculateMidpoint ();
			EnlargeCenterGraph();

			if(!dragging){
				// With m_distance 600 and nearest index 2, the panel eases toward x = -1200.
				LerpToBttn(minButtonNum * -m_distance);
			}
		}
	}
	
	void CalculateMidpoint() {
		for (int i =0; i <bttn.Length; i++) {
			
			distance [i] = Mathf.Abs (center.transform.position.x - bttn [i].transform.position.x);
		}				
		
		float minDis = Mathf.Min (distance);
		
		
		for (int j =0; j <bttn.Length; j++) {
			// On equal distances the later index wins.
			if(minDis == distance [j]){
				
				minButtonNum = j;
				
			}
		}
	}
	
	void SetDistance(){
		
		for (int i =0; i <bttn.Length; i++) {
			
			bttn[i].GetComponent<RectTransform> ().anchoredPosition = new Vector3 (m_distance * i, 0, 0);
		}				
		
	}
	
	void EnlargeCenterGraph(){
		
		foreach (Transform graph in bttn) {
			graph.localScale = new Vector3 (0.8f, 0.8f, 1f);
		}
        bttn[minButtonNum].transform.localScale = Vector3.one;
        // The controller is told on every frame, even when the index has not changed.
        app.controller.game.village.crystalballCtrl.ChangeChartInfo(minButtonNum);
	}
	
	void LerpToBttn(int position) {
		// Each frame covers 5 × deltaTime of the remaining gap, about 8% at 60 frames per second,
		// so the panel slows as it nears the target.
		float newX = Mathf.Lerp(panel.anchoredPosition.x, position, Time.deltaTime * 5f);
		Vector2 newPosition = new Vector2(newX, panel.anchoredPosition.y);
		
		panel.anchoredPosition = newPosition;
	}
	
	
	public void OnBeginDrag(PointerEventData eventData) {
		dragging = true;
		panel.DOKill ();
	}
	
	public void OnDrag(PointerEventData eventData) {
		
		CalculateMidpoint ();
				
	}
	
	public void OnEndDrag(PointerEventData eventData) {
		dragging = false;
	}			
}
