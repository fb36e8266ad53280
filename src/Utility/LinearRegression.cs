/*
 * Fits a least-squares line y = beta0 + beta1·x to a list of points and returns it as a function.
 * GetFormula sums x and y through SumAll, sums x·y and x² from GetEData, and puts them into the
 * closed-form intercept and slope.
 */
using System.Collections.Generic;
using UnityEngine;

namespace Utility {
public class LinearRegression {
	

    // http://statisticslectures.com/topics/regressionbyhand/
    // http://www.wikihow.com/Calculate-a-Linear-Regression
    // http://socr.ucla.edu/htmls/SOCR_Analyses.html
    public static System.Func<float, float> GetFormula(List<Vector2> data) {
        // A = (∑y * ∑x2 - ∑x * ∑xy) / (n(∑x2) – (∑x)2)
        // B = (n(∑xy) - ∑x * ∑y) / (n(∑x2) - (∑x)2)
        var sum = SumAll<Vector2>(data);
        var len = data.Count;
        var eda = GetEData(data);
        var sum_x = sum.x;
        var sum_y = sum.y;
        var sum_xy = LinearRegression.SumAll<float>(eda[0]);
        var sum_x2 = LinearRegression.SumAll<float>(eda[1]);
        var sum_y2 = LinearRegression.SumAll<float>(eda[2]);
        // Both share the denominator n∑x² − (∑x)², which is zero for an empty list or when all x
        // are equal. Points (1,2), (2,4), (3,6) give n=3, ∑x=6, ∑y=12, ∑xy=28, ∑x²=14 and
        // denominator 6, so beta0 = (168 − 168)/6 = 0 and beta1 = (84 − 72)/6 = 2.
        float beta0 = (sum_y * sum_x2 - sum_x * sum_xy) / (len * sum_x2 - sum_x * sum_x);
        float beta1 = (len * sum_xy - sum_x * sum_y) / (len * sum_x2 - sum_x * sum_x);
		Debug.Log(beta0.ToString() + " + " + beta1 + " x");
        return (float x) => {
            return beta0 + beta1 * x;
        };
    }

    private static List<List<float>> GetEData(List<Vector2> data) {
        List<float> e_xy = new List<float>();
        List<float> e_x2 = new List<float>();
        List<float> e_y2 = new List<float>();
        foreach(var element in data) {
            e_xy.Add(element.x * element.y);
            e_x2.Add(element.x * element.x);
            e_y2.Add(element.y * element.y);
        }
        var edaList = new List<List<float>>();
        edaList.Add(e_xy);
        edaList.Add(e_x2);
        edaList.Add(e_y2);

        return edaList;
    }

    /// <summary>
    /// Casts each element through object between T and its concrete type; any T other than Vector2
    /// is treated as float, and a type that isn't float fails the cast at run time.
    /// </summary>
    private static T SumAll<T>(List<T> data) {
        if (typeof(T) == typeof(Vector2)) {
            Vector2 sum = Vector2.zero;
            for (int i = 0; i < data.Count; ++i) {
                sum +=  (Vector2) (object) data[i];
            }
            return (T) (object) sum;
        } else {
            float sum = 0;
            for (int i = 0; i < data.Count; ++i) {
                sum +=  (float) (object) data[i];
            }
            return (T) (object) sum;
        }
    }
}
}
