/*
 * Lists up to ten ranked players for the current village level in a scrolling list. ShowRanking
 * first draws any ranking cached in PlayerPrefs for that level, then requests fresh data over
 * HTTP. When a reply has a "levels" field, the list is redrawn and the raw reply is cached. Each
 * row adds a fixed height to the content rect, and ClearRankSlot puts the height back to the value
 * recorded in Start, so Start must run before either method.
 */
using System;
using System.Collections.Generic;
using BestHTTP;
using thelab.mvc;
using thelab.util;
using UnityEngine;
using UnityEngine.UI;
using village.utility;

public class VillageRankingView : View<MagiTech>
{
    private RectTransform container;
    private float containerHeight;
	// Use this for initialization
	private void Start ()
    {
        container = Find<RectTransform>("scroll.content");
        // Base height of the content before any rows are added; ClearRankSlot restores it.
        containerHeight = container.sizeDelta.y;
	}

    public void ShowRanking()
    {
        ClearRankSlot();
        VillageAsset currentVill = app.model.game.village.current;

        // The cached reply lets a ranking appear before the request returns, or when it fails.
        if (PlayerPrefs.HasKey("village.ranking." + currentVill.level))
        {
            SetUserSlot(new JSONObject(PlayerPrefs.GetString("village.ranking." + currentVill.level)).GetField("levels").list);
        }

        HTTPRequest rankRequest = new HTTPRequest(new Uri("http://api.magitech.example/v1/level/" + currentVill.level), delegate(HTTPRequest request, HTTPResponse response)
        {
            // Runs when the request ends; a reply without "levels", an error and any other end
            // state all leave the rows already drawn in place.
            switch (request.State)
            {
                case HTTPRequestStates.Finished:
                    JSONObject data = new JSONObject(response.DataAsText);
                    if (data.HasField("levels"))
                    {
                        List<JSONObject> ranking_list = data.GetField("levels").list;

                        ClearRankSlot();
                        SetUserSlot(ranking_list);

                        PlayerPrefs.SetString("village.ranking." + currentVill.level, response.DataAsText);
                    }

                    break;

                case HTTPRequestStates.Error:
                    Debug.Log("No Internet");
                    break;
            }
        });
        rankRequest.Send();
    }

    public void SetUserSlot(List<JSONObject> json)
    {
        int slotHeight = 60;
        // At most ten rows are drawn; e.g. 25 entries give ranks 1 to 10, in the order received.
        int count = Mathf.Clamp(json.Count, 0, 10);
        Transform content = Find<Transform>("scroll.content");
        GameObject prefab = Resources.Load<GameObject>("Prefab/Rank/rankItem");

        for (int i = 0; i < count; i++)
        {
            float height = container.sizeDelta.y;
            //instantiate user slot
            GameObject go = Instantiate(prefab);
            go.transform.SetParent(content);
            go.GetComponent<RectTransform>().localScale = Vector3.one;

            //setting user slot
            //user name
            go.transform.Find("name").GetComponent<Text>().text = json[i].GetField("username").str;
            //coin
            go.transform.Find("coin/field").GetComponent<Text>().text = json[i].GetField("coins").n.ToString();

            //increase container size
            container.sizeDelta = new Vector2(container.sizeDelta.x, (height + slotHeight));

            Text rank = go.transform.Find("rank").GetComponent<Text>();
            rank.text = (i + 1) + ".";
        }

        // Resets the top offset to 0 after the height changes, so the list starts at its top.
        container.offsetMax = new Vector2(container.offsetMax.x, 0);
    }

    public void ClearRankSlot()
    {
        Transform content = Find<Transform>("scroll.content");
        //clear
        foreach (Transform go in content)
        {
            // Destroy takes effect at the end of the frame, so the old rows still exist while new
            // ones are added in the same frame.
            Destroy(go.gameObject);
        }
        // The rows' height goes with them.
        container.sizeDelta = new Vector2(container.sizeDelta.x, containerHeight);
    }
}
