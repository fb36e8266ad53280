/*
 * Turns a list of JSON rows into line series on a WMG_Axis_Graph, grouping and aggregating them
 * like a pivot table. The rows in play are listed in filterLineIndex, which starts empty: Reset
 * fills it with every row and each Filter call narrows it, so Reset must run before Filter and
 * Prepare. Prepare picks a builder from which category arrays are non-empty; each builder sums and
 * counts values in Data cells, reads them with currentAction, adds series and records its points
 * in xList and yList, which SetGroup turns into axis bounds and labels. With showMR set, MR and MC
 * lines follow.
 */
using UnityEngine;
using UnityEngine.UI;
using System;
using System.Collections.Generic;
using System.Linq;

namespace Utility
{
    public class PivotTable
    {
        public enum Action
        {
            Sum, Count, Average
        }

        /// <summary>
        /// One pivot cell holding a running sum and row count; the constructor counts its first
        /// value, so new Data(v) already has count 1 and sum v.
        /// </summary>
        class Data
        {
            public float count;
            public float sum;
            public Data(float initialValue)
            {
                count++;
                this.sum = initialValue;
            }

            /// <summary>
            /// A cell with count 0 divides by zero here, giving NaN for a zero sum and an infinity
            /// otherwise.
            /// </summary>
            float average { get { return sum / count; } }

            /// <summary>
            /// A value outside the three enum members falls back to the count.
            /// </summary>
            public float Get(PivotTable.Action action)
            {
                switch (action)
                {
                    case PivotTable.Action.Average:
                        return average;
                    case PivotTable.Action.Count:
                        return count;
                    case PivotTable.Action.Sum:
                        return sum;
                }
                return count;
            }
        }


        /// <summary>
        /// Series colours, picked by series position; BuildDataOnly starts at index 1, the other
        /// builders at index 0.
        /// </summary>
        public static Color[] colors = new Color[] { new Color32(111, 174, 223, 255), new Color32(231, 76, 60, 255), new Color32(155, 89, 182, 255),
            new Color(0.3f, 0.2f, 0.5f), new Color(1, 1, 0.5f), new Color(0.5f, 1, 0.5f), new Color(0.5f, 1, 1), new Color(0.5f, 0.5f, 1), new Color(1, 0.5f, 1), new Color(1, 1 , 1),
            new Color(1, 0.25f, 0.25f), new Color(1, 1, 0.25f), new Color(0.25f, 1, 0.25f), new Color(0.25f, 1, 1), new Color(0.25f, 0.25f, 1), new Color(1, 0.25f, 1), new Color(0.1f, 0.25f, 1), new Color(0.15f, 0.15f, 1), new Color(0.05f, 0.20f, 1),
        };
        /// <summary>
        /// Colour of the flat MC line drawn by AddMarginalCost.
        /// </summary>
        Color32 marginalCostColor = new Color32(192, 57, 43, 255);

        /// <summary>
        /// The constructor copies the list, but the JSONObject rows in it are the same objects the
        /// caller holds.
        /// </summary>
        private List<JSONObject> demandData = new List<JSONObject>();

        public PivotTable.Action currentAction = PivotTable.Action.Average;
        /// <summary>
        /// Every point plotted by a builder is appended here; SetGroup reads the maxima, and only
        /// Reset empties the lists, so a second build without Reset keeps the first build's bounds.
        /// </summary>
        private List<float> yList = new List<float>();
        private List<float> xList = new List<float>();

        /// <summary>
        /// Indices into demandData of the rows that pass every filter so far; all builders read
        /// only these rows.
        /// </summary>
        public List<int> filterLineIndex = new List<int>();
        /// <summary>
        /// Keys passed to Filter since the last Reset, in call order, with duplicates kept.
        /// </summary>
        public List<string> filterKeyList = new List<string>();
        public WMG_Axis_Graph mWMGAxisGraph;

        /// <summary>
        /// Must be set after Reset, which turns it off, and before Prepare, which then adds MR
        /// series and an MC line.
        /// </summary>
        public bool showMR;

        /// <summary>
        /// Leaves filterLineIndex empty, so nothing is plotted until Reset has listed every row.
        /// </summary>
        public PivotTable(WMG_Axis_Graph wmgAxisGraph, List<JSONObject> p_demandData)
        {
            mWMGAxisGraph = wmgAxisGraph;
            currentAction = PivotTable.Action.Average;

            demandData = new List<JSONObject>(p_demandData);
        }

        /// <summary>
        /// Only the length of each category array chooses the builder; the builders read just
        /// categoryOne[0] and categoryTwo[0], and BuildDataSeries and BuildAll also read only
        /// data[0].
        /// </summary>
        public void Prepare(string[] categoryOne, string[] categoryTwo, string[] data)
        {
            var axisOneLength = categoryOne.Length;
            var axisTwoLength = categoryTwo.Length;

            if (axisOneLength == 0 && axisTwoLength == 0)
            {
                this.BuildDataOnly(data);
            }
            else if(axisOneLength == 0 && axisTwoLength > 0)
            {
                this.BuildDataSeries(data, categoryTwo);
            }
            else if(axisOneLength > 0 && axisTwoLength == 0)
            {
                this.BuildDataCategory(data, categoryOne);
            }
            else if(axisOneLength > 0 && axisTwoLength > 0)
            {
                this.BuildAll(data, categoryOne, categoryTwo);
            }
            else
            {
                this.Reset();
            }

            // Runs after the builder so MR is worked out from the points it just added.
            if(showMR)
            {
                this.AddMarginalRevenue(this.mWMGAxisGraph);
            }

            
        }

        /// <summary>
        /// Keeps only the currently filtered rows whose field key equals value, so successive calls
        /// combine as AND; rows without the field are dropped, and Reset brings all rows back.
        /// </summary>
        public void Filter<T>(string key, T value, T v_default)
        {

            var tmpDemandData = new List<JSONObject>(this.demandData);
            var tmpFilterLineIndex = filterLineIndex;
            filterLineIndex = new List<int>();

            filterKeyList.Add(key);
            for (int i = 0; i < tmpFilterLineIndex.Count; i++)
            {
                var currentDemandInformation = tmpDemandData[tmpFilterLineIndex[i]];

                if(currentDemandInformation.HasField(key))
                {
                    // Only float and string are read from the row; for any other T the value stays
                    // v_default, so a row passes only when value equals v_default.
                    T currentKeyValue = v_default;

                    if(typeof(T) == typeof(float))
                    {
                        currentKeyValue = (T) Convert.ChangeType(currentDemandInformation.GetField(key).n, typeof(T));
                    }
                    if(typeof(T) == typeof(string))
                    {
                        currentKeyValue = (T) Convert.ChangeType(currentDemandInformation.GetField(key).str, typeof(T));
                    }

                    // The comparison is exact, so a float filter needs the very same float, not a
                    // close one.
                    if(currentKeyValue.Equals(value))
                    {
                        filterLineIndex.Add(tmpFilterLineIndex[i]);
                    }
                }
            }
        }

        /// <summary>
        /// Makes one single-point series per data column, aggregating that column over all filtered
        /// rows. Example: values "3" and "5" give sum 8 and count 2, so Average plots 4.
        /// </summary>
        public void BuildDataOnly(string[] dataList)
        {
            Dictionary<string, PivotTable.Data> dataTable = new Dictionary<string, Data>();
            for(int i = 0; i < dataList.Length; i++)
            {
                // Data(0) starts count at 1, so it is set back to 0 and only the rows below count.
                PivotTable.Data data = new PivotTable.Data(0);
                data.count = 0;
                var distinctList = new List<string>();
                for (int j = 0; j < filterLineIndex.Count; j++)
                {

                    float value;
                    var jsonValue = GetJSONValue(demandData[filterLineIndex[j]].GetField(dataList[i]));

                    if(!distinctList.Contains(jsonValue))
                    {
                        distinctList.Add(jsonValue);
                    }

                    // A non-numeric value overwrites the sum with its 1-based rank among distinct
                    // values seen so far and counts as one row.
                    if (!float.TryParse(jsonValue, out value))
                    {
                        data.sum = distinctList.IndexOf(jsonValue) + 1;
                        data.count++;
                        continue;
                    }

                    // Numbers add onto whatever the sum holds, including a rank set earlier. For
                    // "A", "B", "A" the sum goes 1, 2, 1 and the count reaches 3, so Average gives
                    // 1/3.
                    data.sum += value;
                    data.count++;
                }

                Data tempData = new Data(0);
                tempData.count = data.count;
                tempData.sum = data.sum;
                // Add throws if the same data column is named twice.
                dataTable.Add(dataList[i], tempData);
            }

            int loopColor = 0;
            foreach (var item in dataTable)
            {
                // Incremented before use, so the first series takes colors[1], and a column name
                // that is not a number is placed at x = 1, 2, 3 in dictionary order.
                loopColor++;
                WMG_Series new_series = mWMGAxisGraph.addSeries();
                new_series.lineColor = colors[loopColor];
                new_series.pointColor = colors[loopColor];
                new_series.seriesName = item.Key;

                float itemKey = 0;
                if (!float.TryParse(item.Key, out itemKey))
                {
                    itemKey = loopColor;
                }

                float value = item.Value.Get(currentAction);
                xList.Add(itemKey);
                yList.Add(value);
                new_series.pointValues.Add(new Vector2(itemKey, value));
            }

            mWMGAxisGraph.xAxis.AxisMaxValue = xList.Max();
            mWMGAxisGraph.yAxis.AxisMaxValue = yList.Max();

            // SetGroup recomputes both axis maxima from xList and yList and adds one group label
            // per column.
            SetGroup("x", dataTable.Keys.ToList());
        }

        /// <summary>
        /// Makes one series per data column with one point per value of the categoryOne[0] field,
        /// each point aggregating that column over the filtered rows in that category.
        /// </summary>
        public void BuildDataCategory(string[] dataList, string[] categoryOne)
        {
            // Keyed by category value; each list holds one cell per data column, at the column's
            // index.
            SortedList<string, List<Data>> dataTable = new SortedList<string, List<Data>>();
            string categoryKey = categoryOne[0];

            for (int i = 0; i < dataList.Length; i++)
            {
                //整理表格
                for (int j = 0; j < filterLineIndex.Count; j++)
                {
                    string currentCategoryValue = GetJSONValue(demandData[filterLineIndex[j]].GetField(categoryKey));

                    string currentValue = GetJSONValue(demandData[filterLineIndex[j]].GetField(dataList[i]));

                    // A value that does not parse is left as 0 by TryParse and still counts as a
                    // row, which lowers an average.
                    float currentData = 0;
                    float.TryParse(currentValue, out currentData);

                    var newData = new Data(currentData);
                    if (!dataTable.ContainsKey(currentCategoryValue))
                    {
                        dataTable.Add(currentCategoryValue, new List<Data> { newData });
                    }
                    else
                    {
                        // Every category is met once per column pass, so on its first row of pass
                        // i the list has i entries and a new cell is appended; later rows of that
                        // pass find Count - 1 == i and add into it. Example with two columns and
                        // rows r1, r2 in category A: pass 0 makes A0 and adds r2 into it; pass 1
                        // appends A1 for r1 and adds r2 into A1.
                        if (dataTable[currentCategoryValue].Count - 1 != i)
                        {
                            dataTable[currentCategoryValue].Add(newData);
                        }
                        else
                        {
                            dataTable[currentCategoryValue][i].sum += currentData;
                            dataTable[currentCategoryValue][i].count++;
                        }
                    }
                }
            }

            // If any key is not an integer the keys keep the SortedList's string order, where "10"
            // sorts before "9".
            var categoryKeyList = dataTable.Keys.ToList();

            // Categories sort numerically only when every key parses as an int.
            int temp;
            if(categoryKeyList.All(s => int.TryParse(s, out temp)))
            {
                var intCategory = categoryKeyList.Select(s => int.Parse(s)).ToList();
                intCategory.Sort();
                categoryKeyList = intCategory.Select(s => s.ToString()).ToList();
            }

            WMG_Series[] seriesArray = new WMG_Series[dataList.Length];

            for (int i = 0; i < dataList.Length; i++)
            {
                // The series index equals the data column index, so cell i of each category goes
                // to series i.
                seriesArray[i] = mWMGAxisGraph.addSeries();
                seriesArray[i].lineColor = colors[i];
                seriesArray[i].pointColor = colors[i];
                seriesArray[i].seriesName = dataList[i];
            }

            int categoryIndex = 0;
            foreach (var item in categoryKeyList)
            {
                for (int i = 0; i < dataTable[item].Count; i++)
                {
                    var newSeries = seriesArray[i];
                    float inputValue = 0;
                    // A non-numeric category is placed at its position in the sorted key list,
                    // starting at 0.
                    if (!float.TryParse(item, out inputValue))
                    {
                        inputValue = categoryIndex;
                    }
                    newSeries.pointValues.Add(new Vector2(inputValue, dataTable[item][i].Get(currentAction)));
                    // Recorded so SetGroup can size the axes.
                    xList.Add(inputValue);
                    yList.Add(dataTable[item][i].Get(currentAction));
                }
                categoryIndex++;
            }

            for(int i = 0; i < seriesArray.Length; i++)
            {
                // Each series gets a leading point at x = 0 with its own first y, so lines start at
                // the y axis; a series without points starts at 0.
                seriesArray[i].pointValues.Insert(0, new Vector2(0, seriesArray[i].pointValues.Select(p => p.y).FirstOrDefault()));
            }


            // Axis titles name only the first category field and the first data column.
            mWMGAxisGraph.xAxis.AxisTitleString = categoryOne[0];
            mWMGAxisGraph.yAxis.AxisTitleString = dataList[0];
            this.SetGroup("x", categoryKeyList);
        }

        /// <summary>
        /// Makes one single-point series per distinct value of the seriesList[0] field, with y
        /// aggregating dataList[0] over the rows having that value; values that do not parse count
        /// as 0.
        /// </summary>
        public void BuildDataSeries(string[] dataList, string[] seriesList)
        {
            Dictionary<string, Data> dataTable = new Dictionary<string, Data>();
            // Distinct series values in order of first appearance among the filtered rows.
            List<string> seriesKey = new List<string> ();
            for (int j = 0; j < filterLineIndex.Count; j++)
            {
                string currentSeriesValue = GetJSONValue(demandData[filterLineIndex[j]].GetField(seriesList[0]));
                if (!seriesKey.Contains(currentSeriesValue))
                {
                    seriesKey.Add(currentSeriesValue);
                }
            }
            // Each series value rescans every filtered row, so the work grows with series values
            // times rows.
            for (int i = 0; i < seriesKey.Count; i++)
            {
                //整理表格
                for (int j = 0; j < filterLineIndex.Count; j++)
                {
                    string currentSeriesValue = GetJSONValue(demandData[filterLineIndex[j]].GetField(seriesList[0]));
                    string currentValue = GetJSONValue(demandData[filterLineIndex[j]].GetField(dataList[0]));

                    float newData = 0;
                    float.TryParse(currentValue, out newData);
                    if (seriesKey[i] == currentSeriesValue)
                    {
                        if (dataTable.ContainsKey(seriesKey[i]))
                        {
                            dataTable[seriesKey[i]].sum += newData;
                            dataTable[seriesKey[i]].count++;
                        }
                        else
                        {
                            Data newDataItem = new Data(newData);
                            dataTable.Add(seriesKey[i], newDataItem);
                        }
                    }

                }
            }

            int tmpColor = 0;
            foreach (var item in dataTable)
            {
                WMG_Series tmpSeries = mWMGAxisGraph.addSeries();

                tmpSeries.lineColor = colors[tmpColor];
                tmpSeries.pointColor = colors[tmpColor];
                tmpSeries.seriesName = item.Key;

                float newInput = 0;
                // A non-numeric series value is placed at its position in the dictionary walk,
                // starting at 0.
                if (!float.TryParse(item.Key, out newInput))
                {
                    newInput = tmpColor;
                }

                float value = item.Value.Get(currentAction);
                List<Vector2> newSeries = new List<Vector2>();

                newSeries.Add(new Vector2(newInput, value));

                xList.Add(newInput);
                yList.Add(value);

                newSeries.Sort(delegate (Vector2 a, Vector2 b)
                {
                    return a.x.CompareTo(b.x);
                });

                // With a single point there is nothing to fill a y of 0 from, so it stays; see
                // BalanceEmptyValue.
                newSeries = BalanceEmptyValue(newSeries);

                foreach (Vector2 tmpPoint in newSeries)
                {
                    tmpSeries.pointValues.Add(tmpPoint);
                }

                // The series value also becomes an x axis label.
                mWMGAxisGraph.xAxis.axisLabels.Add(item.Key);
                tmpColor++;
            }

            mWMGAxisGraph.yAxis.AxisTitleString = dataList[0];
            // SetGroup gets the values in first-seen order and sorts them only when all are
            // numbers.
            this.SetGroup("x", seriesKey);

            this.mWMGAxisGraph.Refresh();
        }

        /// <summary>
        /// Makes one series per value of the categoryTwo[0] field and one point per value of
        /// categoryOne[0] in each, with y aggregating dataList[0] over the rows that share both
        /// values.
        /// </summary>
        public void BuildAll(string[] dataList, string[] categoryOne, string[] categoryTwo)
        {
            // Indexed as dataTable[categoryTwo value][categoryOne value].
            Dictionary<string, Dictionary<string, Data>> dataTable = new Dictionary<string, Dictionary<string, Data>>();
            List<string> categoryOneNameList = new List<string>();
            List<string> categoryTwoNameList = new List<string>();

            // Distinct values of both fields in order of first appearance.
            for (int i = 0; i < filterLineIndex.Count; i++)
            {
                string currentCategoryTwoValue = GetJSONValue(demandData[filterLineIndex[i]].GetField(categoryTwo[0]));
                string currentCategoryOneValue = GetJSONValue(demandData[filterLineIndex[i]].GetField(categoryOne[0]));

                if (!categoryTwoNameList.Contains(currentCategoryTwoValue))
                {
                    categoryTwoNameList.Add(currentCategoryTwoValue);
                }
                if (!categoryOneNameList.Contains(currentCategoryOneValue))
                {
                    categoryOneNameList.Add(currentCategoryOneValue);
                }
            }

            foreach (int indexCount in filterLineIndex)
            {
                string currentCategoryTwoValue = GetJSONValue(demandData[indexCount].GetField(categoryTwo[0]));
                string currentCategoryOneValue = GetJSONValue(demandData[indexCount].GetField(categoryOne[0]));
                string currentValue = GetJSONValue(demandData[indexCount].GetField(dataList[0]));

                float convertedValue;

                // Rows whose value does not parse are skipped entirely, unlike BuildDataCategory,
                // so a categoryTwo value whose rows all fail gets no series.
                if (float.TryParse(currentValue, out convertedValue))
                {
                    if (dataTable.ContainsKey(currentCategoryTwoValue))
                    {
                        if (dataTable[currentCategoryTwoValue].ContainsKey(currentCategoryOneValue))
                        {
                            dataTable[currentCategoryTwoValue][currentCategoryOneValue].sum += convertedValue;
                            dataTable[currentCategoryTwoValue][currentCategoryOneValue].count++;
                        }
                        else
                        {
                            Data newData = new Data(convertedValue);
                            dataTable[currentCategoryTwoValue].Add(currentCategoryOneValue, newData);
                        }
                    }
                    else
                    {
                        Data currentData = new Data(convertedValue);
                        Dictionary<string, Data> tmpCategoryOneDic = new Dictionary<string, Data>();
                        tmpCategoryOneDic.Add(currentCategoryOneValue, currentData);

                        dataTable.Add(currentCategoryTwoValue, tmpCategoryOneDic);
                    }
                }
                else
                {
                    continue;
                }
            }

            int categoryKeyINt;
            // Series come from dataTable's keys, so only values with at least one parsed row
            // appear.
            List<string> categoryTwoKey = dataTable.Keys.ToList();
            // Same integer sort as BuildDataCategory; it applies only when every key parses as int.
            if (categoryTwoKey.All(s => int.TryParse(s, out categoryKeyINt)))
            {
                List<int> intCategory = categoryTwoKey.Select(s => int.Parse(s)).ToList();
                intCategory.Sort();
                categoryTwoKey = intCategory.Select(s => s.ToString()).ToList();
            }

            int tmpColor = 0;
            foreach (var item in categoryTwoKey)
            {

                WMG_Series tmpSeries = mWMGAxisGraph.addSeries();

                tmpSeries.lineColor = colors[tmpColor];
                tmpSeries.pointColor = colors[tmpColor];
                tmpSeries.seriesName = item;


                List<Vector2> newSeries = new List<Vector2>();
                for (int j = 0; j < categoryOneNameList.Count; j++)
                {
                    float newInput = 0;
                    // A non-numeric categoryOne value goes to its 1-based position in first-seen
                    // order; the names are distinct, so IndexOf returns j. Example: "Low", "High"
                    // go to x = 1 and 2.
                    if (!float.TryParse(categoryOneNameList[j], out newInput))
                    {
                        newInput = categoryOneNameList.IndexOf(categoryOneNameList[j]) + 1;

                    }

                    // A categoryOne value with no rows in this series gets y 0, which
                    // BalanceEmptyValue then fills; a real aggregate of 0 is filled the same way.
                    var value = (dataTable[item].ContainsKey(categoryOneNameList[j])) ? dataTable[item][categoryOneNameList[j]].Get(currentAction) : 0;
                    newSeries.Add(new Vector2(newInput, value));

                    xList.Add(newInput);
                    yList.Add(value);

                }
                // Sorted by x before filling, so list neighbours are axis neighbours.
                newSeries.Sort(delegate (Vector2 a, Vector2 b)
                {
                    return a.x.CompareTo(b.x);
                });

                newSeries = BalanceEmptyValue(newSeries);

                foreach (Vector2 tmpPoint in newSeries)
                {
                    tmpSeries.pointValues.Add(tmpPoint);
                }

                tmpColor++;
            }

            this.SetGroup("x", categoryOneNameList);
            this.mWMGAxisGraph.xAxis.AxisTitleString = categoryOne[0];
            this.mWMGAxisGraph.yAxis.AxisTitleString = dataList[0];
            this.mWMGAxisGraph.Refresh();
        }

        /// <summary>
        /// Starts both axes at 0 and ends them at the largest recorded value rounded by
        /// UtilityGroup, relabels them through BeautifyXYLabel, which can raise each max further,
        /// and adds axisList as graph groups; only axis "x" adds groups.
        /// </summary>
        public void SetGroup(string axis, List<string> axisList)
        {
            // The bare xList.Max() is reached only when the max is over 5, so the list is
            // non-empty there; an empty list gives 0, and maxima of 5 or less are truncated to int
            // rather than rounded.
            this.mWMGAxisGraph.xAxis.AxisMaxValue = (xList.DefaultIfEmpty().Max() > 5) ? UtilityGroup.RoundUp((int)xList.Max()) : (int)xList.DefaultIfEmpty().Max();
            this.mWMGAxisGraph.xAxis.AxisMinValue = 0;

            this.mWMGAxisGraph.yAxis.AxisMaxValue = UtilityGroup.RoundUp((int)yList.DefaultIfEmpty().Max());
            this.mWMGAxisGraph.yAxis.AxisMinValue = 0;
            this.mWMGAxisGraph.xAxis.SetLabelsUsingMaxMin = false;

            this.BeautifyXYLabel(this.mWMGAxisGraph.yAxis);
            this.BeautifyXYLabel(this.mWMGAxisGraph.xAxis);

            //sorting
            float temp;

            // Group labels sort numerically only when every label parses; numbers are written back
            // with float.ToString, so "05" becomes "5".
            if (axisList.All(s => float.TryParse(s, out temp)))
            {
                var floatAxisList = axisList.Select(s => float.Parse(s)).ToList();
                floatAxisList.Sort();
                axisList = floatAxisList.Select(s => s.ToString()).ToList();

            }
            switch (axis)
            {
                case "x":
                    foreach (var item in axisList)
                    {
                        this.mWMGAxisGraph.groups.Add(item);
                    }
                    break;
            }
        }

        /// <summary>
        /// MR at point i is the change in x*y over the change in x from point i-1. For example,
        /// (2,10) then (4,7) gives (28-20)/(4-2) = 4. The loop starts at 1, so a series' first point
        /// has no MR of its own. Equal x values on neighbouring points divide by zero.
        /// </summary>
        public void AddMarginalRevenue(WMG_Axis_Graph mgraph)
        {
            // Counted before the loop, so the MR series added inside it are not processed
            // themselves.
            int currentSeriesCount = mgraph.lineSeries.Count;

            // A local list, separate from the field yList, so MR values do not change SetGroup's
            // bounds.
            List<float> yList = new List<float>();

            for (int SeriesIndex = 0; SeriesIndex < currentSeriesCount; SeriesIndex++)
            {
                WMG_Series wmgSeries = mgraph.lineSeries[SeriesIndex].GetComponent<WMG_Series>();
                WMG_List<Vector2> listValues = wmgSeries.pointValues;
                List<Vector2> newValues = new List<Vector2>();
                for (int i = 1; i < listValues.Count; i++)
                {
                    float totalPrice = listValues[i].x * listValues[i].y;
                    float previousTotalPrice = listValues[i - 1].x * listValues[i - 1].y;
                    float offsetTotalPrice = totalPrice - previousTotalPrice;
                    float currentMR = offsetTotalPrice / (listValues[i].x - listValues[i - 1].x);

                    newValues.Add(new Vector2(listValues[i].x, currentMR));
                    yList.Add(currentMR);
                }

                WMG_Series mrSeries = mgraph.addSeries();
                mrSeries.pointValues.AddRange(newValues.ToList());
                mrSeries.pointColor = wmgSeries.pointColor;
                mrSeries.linkPrefab = 1;
                mrSeries.pointPrefab = 1;
                mrSeries.lineColor = wmgSeries.lineColor;
                mrSeries.seriesName = wmgSeries.seriesName + " MR";

            }

            // With no MR point (no series of two points or more) the minimum is taken as 0. The y
            // axis is lowered only when MR goes negative.
            int tempMin = UtilityGroup.RoundDown((int)yList.DefaultIfEmpty().Min());
            mgraph.yAxis.AxisMinValue = tempMin > 0 ? 0 : tempMin;
            // BeautifyXYLabel then rebuilds the y labels starting from the new minimum.
            this.AddMarginalCost(mgraph);
            this.BeautifyXYLabel(mgraph.yAxis);
        }

        /// <summary>
        /// Adds a horizontal line at the "Cost" field of the first filtered row, from x = 0 to the
        /// x axis max rounded up. It needs at least one filtered row with a numeric Cost, since
        /// float.Parse throws otherwise.
        /// </summary>
        public void AddMarginalCost(WMG_Axis_Graph mgraph)
        {
            WMG_Series mcSeries = mgraph.addSeries();
            var newValues = new WMG_List<Vector2>();

            float cost = float.Parse(GetJSONValue(demandData[filterLineIndex[0]].GetField("Cost")));
            newValues.Add(new Vector2(0, cost));
            newValues.Add(new Vector2(Mathf.CeilToInt(mgraph.xAxis.AxisMaxValue), cost));

            mcSeries.pointValues.AddRange(newValues);
            mcSeries.pointColor = marginalCostColor;
            mcSeries.lineColor = marginalCostColor;
            mcSeries.seriesName = "MC";
        }

        /// <summary>
        /// Splits the range into about ten steps, rounds the step with UtilityGroup (to hundreds
        /// from 50 up), raises max to the first step at or above it, and writes one label per tick.
        /// Example with min 0, max 87 and a step of 10: n runs 10 to 90 in nine steps, max becomes
        /// 90 and ten ticks read 0, 10, ..., 80, 90.
        /// </summary>
        public void BeautifyXYLabel(WMG_Axis axis)
        {
            axis.axisLabels.Clear();
            float max = axis.AxisMaxValue;
            float min = axis.AxisMinValue;
            float labelValue = min;
            float range = Mathf.Abs(min - max);
            int unit = (int)(range / 10);
            unit = (unit < 50) ? UtilityGroup.RoundUp(unit) : UtilityGroup.RoundHundredUp(unit);
            // A step of 0 would never reach max, so it becomes 1.
            unit = unit == 0 ? 1 : unit;
            int i = 0;
            int n = (int)labelValue;
            // Runs at least once, so an axis always gets at least two ticks, even when min equals
            // max.
            while (true)
            {
                i++;
                n += unit;

                if (n >= max)
                {
                    break;
                }
            }
            max = axis.AxisMaxValue = n;
            axis.AxisNumTicks = i + 1;
            for (int j = 0; j < axis.AxisNumTicks; j++)
            {
                if (j == 0)
                {
                    axis.axisLabels.Add(min.ToString());
                }
                else if (j == axis.AxisNumTicks - 1)
                {
                    axis.axisLabels.Add(max.ToString());
                }
                else
                {
                    labelValue += unit;
                    axis.axisLabels.Add(labelValue.ToString());
                }

            }
        }
        /// <summary>
        /// Divides max by 5 times (length - 1)! and adds 1, with 3 as the floor. Example: length 3
        /// and max 100 give 100 / 10 + 1 = 11.
        /// </summary>
        public int GetTickNum(int length, int max)
        {
            float tmp = 5;
            for (int i = 1; i < length; i++)
                tmp *= i;
            float f = max / tmp + 1;
            return float.IsNaN(f) || f < 3 ? 3 : (int)f;
        }


        /// <summary>
        /// Clears every build and filter: empties the point lists and filter keys, turns off
        /// showMR, removes the groups and the series, then lists every row index again so all rows
        /// pass.
        /// </summary>
        public void Reset()
        {
            xList.Clear();
            yList.Clear();
            filterLineIndex.Clear();
            filterKeyList.Clear();
            showMR = false;

            var seriesCount = this.mWMGAxisGraph.lineSeries.Count;
            mWMGAxisGraph.groups.Clear();
            // The count is read before deleting, so the loop runs once per series that existed.
            for (int i = 0; i < seriesCount; i++)
            {
                mWMGAxisGraph.deleteSeries();
            }

            for (int i = 0; i < demandData.Count; i++)
            {
                filterLineIndex.Add(i);
            }
        }

        /// <summary>
        /// Distinct values of a column across the filtered rows, in first-seen order; it reads .str
        /// directly rather than through GetJSONValue.
        /// </summary>
        public List<string> GetUniqueRow(string column)
        {
            List<string> result = new List<string>();
            for (int i = 0; i < this.filterLineIndex.Count; i++)
            {
                string currentValue = this.demandData[this.filterLineIndex[i]].GetField(column).str;
                if (!result.Contains(currentValue))
                {
                    result.Add(currentValue);
                }
            }
            return result;
        }

        /// <summary>
        /// Numbers become text through ToString so callers can treat every field as a string; the
        /// builders parse them back with float.TryParse.
        /// </summary>
        public string GetJSONValue(JSONObject jsonObject)
        {
            return (jsonObject.IsNumber) ? jsonObject.n.ToString() : jsonObject.str;
        }

        /// <summary>
        /// Replaces each y of 0 with the mean of the previous point and the next non-zero point, or
        /// with the previous y at the end. A zero first point copies the next y; a lone point keeps
        /// its own. This works in place, so filled values feed later gaps.
        /// </summary>
        public List<Vector2> BalanceEmptyValue(List<Vector2> pointValueList)
        {
            // Example: ys 4, 0, 0, 8 become 4, 6, 7, 8, since the second gap averages 8 with the 6
            // just written. A leading 0 copies the next y even when that is also 0.
            for (int i = 0; i < pointValueList.Count; i++)
            {
                if (pointValueList[i].y != 0)
                {
                    continue;
                }

                int frontOffset = i + 1;
                int rearOffset = i - 1;
                if (i == 0)
                {
                    pointValueList[i] = new Vector2(pointValueList[i].x, pointValueList[Math.Min(frontOffset, pointValueList.Count - 1)].y);
                }
                else if (frontOffset > pointValueList.Count)
                {
                    pointValueList[i] = new Vector2(pointValueList[i].x, pointValueList[rearOffset].y);
                }
                else if (pointValueList[i].y == 0)
                {
                    while (true)
                    {
                        // With no later non-zero point a trailing run copies the previous y, so 4,
                        // 0, 0 becomes 4, 4, 4.
                        if (frontOffset >= pointValueList.Count)
                        {
                            pointValueList[i] = new Vector2(pointValueList[i].x, pointValueList[rearOffset].y);
                            break;
                        }
                        else if (pointValueList[frontOffset].y != 0)
                        {
                            pointValueList[i] = new Vector2(pointValueList[i].x, (pointValueList[frontOffset].y + pointValueList[rearOffset].y) / 2);
                            break;
                        }

                        frontOffset += 1;
                    }
                }
            }
            return pointValueList;
        }
    }
}
