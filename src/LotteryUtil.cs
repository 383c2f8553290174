/*
 * Random draws from one shared System.Random: lottery picks an index weighted by the given rates,
 * and IsGetByProbability returns true with the given chance.
 */
using System;
using System.Collections;
using UnityEngine;

public class LotteryUtil
{
    private static System.Random mRandom = new System.Random();

    /// <summary>
    /// 用于随机抽奖的方法
    /// </summary>
    /// <param name="orignalRates">
    ///            数组，该数组存放的是每个奖品出现的概率
    /// 
    /// </param>
    /// <returns>
    ///            返回的是orignalRates数组的下标，数组中存入是该奖品在奖池中的概率
    /// </returns>
    public static int lottery(ArrayList orignalRates)
    {
        // Returns -1 for null or empty input.
        if (orignalRates == null || orignalRates.Count <= 0)
            return -1;
        double rateSum = 0;
        // Every element must be a boxed double, or the cast in the foreach throws.
        foreach (double rate in orignalRates)
        {
            rateSum += rate;
        }
        ArrayList newRateList = new ArrayList();
        double tempSum = 0;
        foreach (double rate in orignalRates)
        {
            tempSum += rate;
            // Cumulative shares: rates 1 and 3 give 0.25 and 1.0. A draw of 0.6 sorts between them
            // at index 1, so index 1 wins with probability 0.75.
            newRateList.Add(tempSum / rateSum);
        }
        double nextDouble = mRandom.NextDouble();
        newRateList.Add(nextDouble);
        newRateList.Sort();
        return newRateList.IndexOf(nextDouble);
    }

    /// <param name="probability">0-1边界 0和1都包含在内</param>
    public static bool IsGetByProbability(double probability)
    {
        if (probability >= 1) return true;
        if (probability <= 0) return false;
        // NextDouble lies in [0, 1), so a probability of 0.3 succeeds for any draw up to 0.3.
        double nextDouble = mRandom.NextDouble();
        if (nextDouble <= probability) return true;
        return false;
    }
}
