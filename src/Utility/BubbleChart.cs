/*
 * Reads CSV rows into x, y and z values labelled by their Segment column, then groups them into
 * one list per segment, one bubble series each.
 */
using UnityEngine;
using System.Linq;
using System.Collections.Generic;
using thelab.core;

namespace Utility {
public class BubbleChart : MonoBehaviour
{
    public class BubbleGroup {
        public float x;
        public float y;
        public float z;
        public string name;
    }

    public static List<List<BubbleGroup>> ConvertRawData(CSVFile csv, string xLabel, string yLabel, string zLabel) {
        List<BubbleGroup> data = new List<BubbleGroup>();
        for(int i = 0; i < csv.length; ++i){
            BubbleGroup group = new BubbleGroup();
            group.x = csv.Get<float>(i, xLabel);
            group.y = csv.Get<float>(i, yLabel);
            group.z = csv.Get<float>(i, zLabel);
            group.name = csv.Get<string>(i, "Segment");
            data.Add(group);
        }

        // GroupBy yields groups in the order each name first appears, with rows in file order
        // within a group.
        return data.GroupBy(a => a.name)
            .Select(grp => grp.ToList()).ToList();
    }
}
}
