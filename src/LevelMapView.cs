/*
 * Builds the level-select map from the village assets tagged "village" and the saved game record.
 * Each village goes on the node that matches its level, under its map's "nodes" object. It gets a
 * guid tag and a name label, and is shown as locked, open or starred. SetNodeInfo turns a status
 * number into button, lock and star states. ChangeMap cross-fades map canvases and keeps the
 * visible map's name in currentMap.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;

public class LevelMapView : VillageViewTemplate
{
    /// <summary>
    /// Name of the map canvas now visible. ChangeMap reads it to decide which canvas to fade out,
    /// and it starts as "plain".
    /// </summary>
    string currentMap = "plain";

    public void DisplayLevelMap()
    {
        List<VillageAsset> vList = app.model.game.database.FindAllByTags<VillageAsset>(new string[] { "village" });
        JSONObject villageRecord = app.model.game.save.gameRecord;
        // The level after the number of recorded villages is the open frontier. With 3 records,
        // begin is 4: level 4 is open with no stars, levels 1 to 3 are read from the record, and
        // level 5 and up are locked. nextUnlocked gets the record count, 3 here.
        int begin = villageRecord.Count + 1;
        app.model.game.village.nextUnlocked = villageRecord.Count;
        foreach (VillageAsset v in vList)
        {
            // The node child is found by the level number as text, so each map's "nodes" object
            // needs a child named "1", "2" and so on for every village level.
            Transform node = Find<Transform>(v.map + ".nodes");
            Transform level = node.Find(v.level.ToString());
            // The guid is appended to the circle's tag list on every call.
            level.FindChild("circle").GetComponent<StringTag>().tagList.Add(v.guid);
            level.Find("level").GetComponent<Text>().text = v.name;

            if (begin == v.level)
                SetNodeInfo(level, 0);
            else if (begin > v.level)
            {
                // A level below the frontier that has no "village<level>" field is shown open with
                // zero stars, not locked.
                if (villageRecord.HasField("village" + v.level))
                {
                    JSONObject jsonObject = villageRecord.GetField("village" + v.level);
                    // The star count is stored as a JSON number and truncated to int before it
                    // becomes the status.
                    SetNodeInfo(level, (int)jsonObject.GetField("star").n);
                }
                else
                {
                    SetNodeInfo(level, 0);
                }
            }
            else
                SetNodeInfo(level, -1);
        }
    }

    /// <summary>
    /// Status -1 locks the node, 0 opens it with no stars, and N above 0 enables the fill on the
    /// first N star children. Lock, button and canvas flags are reset first so a node can be
    /// reused. Star fills are only ever enabled here, never turned off, and N must not exceed the
    /// number of star children.
    /// </summary>
    public void SetNodeInfo(Transform node, int status)
    {
        Button levelButton = node.Find("circle").GetComponent<Button>();
        Transform starsPosition = node.Find("stars").GetComponent<Transform>();
        Image lockIconImage = node.Find("lock").GetComponent<Image>();
        lockIconImage.enabled = false;
        levelButton.interactable = true;

        CanvasGroup cg = node.GetComponent<CanvasGroup>();
        cg.blocksRaycasts = cg.interactable = true;

        switch (status)
        {
            case -1:
                levelButton.interactable = false;
                lockIconImage.enabled = true;
                cg.blocksRaycasts = cg.interactable = false;
                break;
            case 0:
                break;
            default:
                for (int i = 0; i < status; i++)
                {
                    Image star_image = starsPosition.GetChild(i).Find("fill").GetComponent<Image>();
                    star_image.enabled = true;
                }
                break;
        }

    }

    /// <summary>
    /// Open the new map before closing the old one; the map already shown stays open.
    /// </summary>
    public void ChangeMap(string mapName)
    {

        SetCanvas(Find<CanvasGroup>(mapName), true);
        if (mapName != currentMap)
            SetCanvas(Find<CanvasGroup>(currentMap), false);
        currentMap = mapName;
    }

    public void SetCanvas(CanvasGroup g, bool isOpen)
    {
        // The DOTween alpha fade takes 0.3 s, but raycast and interactable flags change at once,
        // so a closing map stops taking input before it has faded.
        g.DOFade((isOpen) ? 1 : 0, 0.3f);
        g.blocksRaycasts = isOpen;
        g.interactable = isOpen;
    }

}
