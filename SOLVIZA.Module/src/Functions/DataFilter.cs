/*
 * Smooths a stream of sensor readings with either a moving average over a sliding window or a
 * first-order exponential filter, picked on each call from the current FilterConfig.
 * GetFilterResult is the entry point: it adds the reading to the window, updates the exponential
 * value in the same step, and then asks the selected mode for a result. Any non-finite reading
 * empties the window. So does a jump between the last two readings that is larger than a small
 * fraction of the caller's span, which lets the output follow a new level at once. The window, its
 * running sum and the exponential value are shared state guarded by dataLocker.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using SOLVIZA.Module.Common;

namespace SOLVIZA.Module.Functions
{
    public class DataFilter
    {


        public const int DATA_BUFFER_DEF = 100;
        /// <summary>
        /// Fraction of span that the step between the last two samples may reach before the filter
        /// resets; with span 1000 the limit is 1.
        /// </summary>
        private readonly double filterCriterionFactor = 0.001;
        private object dataLocker = new object();
        private object configLocker = new object();

        private bool channelSupport;
        public bool ChannelSupport
        {
            get { return channelSupport; }
            private set { channelSupport = value; }
        }

        /// <summary>
        /// State of the exponential filter; NaN means it is not seeded yet, so the next finite
        /// sample is taken as is.
        /// </summary>
        private double filteredData = Double.NaN;
        /// <summary>
        /// Running total of sampleData, kept in step by AddLast and RemoveFirst so the average
        /// never has to re-sum the window.
        /// </summary>
        private double sum = 0;
        private FilterConfig config = null;
        public FilterConfig Config
        {
            get { return config; }
            set
            {
                // Null and the same instance are ignored. Going from a disabled config to an
                // enabled one drops the old samples, so readings gathered before filtering was
                // turned on don't enter the average; the first assignment from the constructor
                // never clears.
                if (value != null && value != config)
                {
                    FilterConfig tmp = config; // 先记录原来的
                    lock (configLocker)
                    {
                        config = value;
                        if (tmp != null && !tmp.Enable && config.Enable)
                            Clear();  // 原来的配置是关闭，现打开，清零一次
                    }
                }
            }
        }
        public bool IsRunning
        {
            get
            {
                // Active only when the channel supports filtering and the config is enabled.
                if (Config != null)
                    return ChannelSupport && Config.Enable;

                return false;
            }
        }

        List<double> sampleData = new List<double>();

        // 原始数据
        public List<double> SampleData
        {
            get
            {
                List<double> data = new List<double>();
                // The copy is taken under the lock, so callers can enumerate it while Add keeps
                // changing the window.
                lock (dataLocker)
                    data = new List<double>(sampleData);

                return data;

            }
        }

        public DataFilter(bool channelSupport, FilterConfig config)
        {
            ChannelSupport = channelSupport;
            this.Config = config;
        }

        private void RemoveFirst()
        {
            sum -= sampleData[0];
            sampleData.RemoveAt(0);
        }

        private void AddLast(double newValue)
        {
            sampleData.Add(newValue);
            sum += newValue;
        }
        /// <summary>
        /// Runs under dataLocker so the window, the sum and the exponential value change together.
        /// A NaN or infinite reading isn't stored; it resets all three instead, so the filter call
        /// that follows returns NaN.
        /// </summary>
        private void Add(double value, FilterConfig tempConfig)
        {
            lock (dataLocker)
            {
                if (!(Double.IsNaN(value) || Double.IsInfinity(value)))
                {
                    AddLast(value);

                    // Drops the oldest samples until the window fits; with FilterWindow 5, a sixth
                    // sample removes the first and subtracts it from sum. If the window was made
                    // smaller, several samples go at once.
                    while (sampleData.Count > tempConfig.FilterWindow)
                    {
                        RemoveFirst();
                    }

                    UpdateFirstOrderFilterData(value, tempConfig);
                }
                else
                {
                    // Clear takes dataLocker again; C# locks are re-entrant on the same thread, so
                    // this doesn't block.
                    Clear();
                }
            }
        }
        public void Clear()
        {
            lock (dataLocker)
            {
                sampleData.Clear();
                filteredData = Double.NaN;
                sum = 0;
            }
        }

        /// <summary>
        /// Blends the new sample with the previous output: with factor 0.2, old value 10 and new
        /// value 20, the result is 0.2*20 + 0.8*10 = 12.
        /// </summary>
        private void UpdateFirstOrderFilterData(double newValue, FilterConfig tempConfig)
        {
            if (!(Double.IsNaN(filteredData) || Double.IsInfinity(filteredData)))
            {
                double oldFilteredData = filteredData;
                double factor = tempConfig.FirstOrderFilterFactor;

                filteredData = factor * newValue + (1 - factor) * oldFilteredData;
            }
            else
            {
                filteredData = newValue;
            }
        }
        /// <summary>
        /// Returns the mean of the window, optionally after dropping the ExtremumNumber smallest
        /// and largest samples. Example: samples 1, 2, 3, 10, 4 have sum 20; with ExtremumNumber 1,
        /// the values 1 and 10 are dropped, giving (20-1-10)/3 = 3.
        /// </summary>
        private double FilterAverage(double span, FilterConfig tempConfig)
        {
            List<double> lastFilterData = new List<double>();
            double ret = Double.NaN;

            lock (dataLocker)
            {
                if (sampleData.Count > 1)
                {
                    ret = sum;
                    double delta = Math.Abs(sampleData.Last() - sampleData[sampleData.Count - 2]);
                    // With a finite span, a step between the last two samples above span*0.001
                    // resets the window and returns the newest sample unfiltered. With span 1000,
                    // the step from 10 to 4 exceeds 1, so the next call starts a fresh window.
                    if (!(Double.IsNaN(span) || Double.IsInfinity(span)) && delta > Math.Abs(span * filterCriterionFactor))
                    {
                        var latest = sampleData.Last();
                        Clear();
                        return latest;
                    }

                    // Copies the window so that trimming the extremes can run outside the lock.
                    for (int i = 0; i < sampleData.Count; i++)
                    {
                        lastFilterData.Add(sampleData[i]);
                    }
                }
                else if (sampleData.Count == 1)
                {
                    return sampleData[0];
                }
                else
                {
                    return Double.NaN;
                }
            }


            var length = lastFilterData.Count;

            // Trimming runs only when the window holds more than twice ExtremumNumber samples,
            // which leaves at least one sample to divide by.
            if (IsApplyExtremeFilter(length, tempConfig.ExtremumNumber))
            {
                List<double[]> list = CalculateMinMax(lastFilterData.ToArray(), tempConfig.ExtremumNumber);
                var minArr = list[0];
                var maxArr = list[1];
                if (minArr.Length == maxArr.Length)
                {
                    for (int i = 0; i < minArr.Length; i++)
                    {
                        // Stops removing pairs once two or fewer samples remain.
                        if (length <= 2)
                            break;
                        ret -= minArr[i];
                        length--;
                        ret -= maxArr[i];
                        length--;
                    }
                }
            }
            return ret / length;
        }
        /// <summary>
        /// Uses the same reset check as FilterAverage; otherwise it returns the exponential value
        /// that Add has already updated.
        /// </summary>
        private double FilterFirstOrder(double span)
        {
            lock (dataLocker)
            {
                if (sampleData.Count > 1)
                {
                    double delta = Math.Abs(sampleData.Last() - sampleData[sampleData.Count - 2]);
                    if (!(Double.IsNaN(span) || Double.IsInfinity(span)) && delta > Math.Abs(span * filterCriterionFactor))
                    {
                        var latest = sampleData.Last();
                        Clear();
                        return latest;
                    }
                }
                else if (sampleData.Count == 1)
                {
                    return sampleData[0];
                }
                else
                {
                    return Double.NaN;
                }
            }

            return filteredData;
        }
        public double GetFilterResult(double newValue, double span)
        {
            // Config is read once, so a concurrent Config change can't mix the window size and
            // mode of two configurations within one call.
            FilterConfig tempConfig = Config;
            if (!tempConfig.Enable)
            {
                // When disabled, the raw reading passes through and isn't stored in the window.
                return (newValue);
            }
            Add(newValue, tempConfig);

            if (tempConfig.FilterMode == FilterType.Average)
            {
                return FilterAverage(span, tempConfig);
            }
            else if (tempConfig.FilterMode == FilterType.FirstOrder)
            {
                return FilterFirstOrder(span);
            }
            else
            {
                // Unknown modes return NaN, even though the reading has already been stored.
                return Double.NaN;
            }
        }


        /// <summary>
        /// 原先的GetMaxMinValue结果存放结果过于复杂，并且对于所有情况不能真实反映出数据的最值，并且误用原先代码保存
        /// 的极值点，导致极值无法按照序列输出，新增通用函数用于获取输入列中的极值点。
        /// </summary>
        /// <param name="datas">源数据，如果存在NAN，则返回的结果一定不包含NAN和INF</param>
        /// <param name="extremumNum">极值点个数，小于等于0则最小值和最大值统计数组为空，其他情况则与源数组长度对齐（如果最大值极值点个数大于源数组长则只
        /// 返回与源数组相同长度的极值点集合）</param>
        /// <returns>容器：返回Min和Max值数组，如果最大最小值存在，则数组大小一定与第二个参数相同</returns>
        public List<double[]> CalculateMinMax(double[] datas, int extremumNum)
        {
            // Keeps running lists of the extremumNum smallest and largest values by merging each
            // item in through GetNewList. Minimums come out in ascending order and maximums in
            // descending order: for 5, 1, 4 with extremumNum 2 the result is {1, 4} and {5, 4}.
            // Any NaN empties both arrays.
            List<double> minValues = new List<double>();
            List<double> maxValues = new List<double>();
            if (null != datas)
            {
                var length = datas.Length;
                bool bContainsNan = false;
                for (int i = 0; i < length; i++)
                {
                    var item = datas[i];
                    if (Double.IsNaN(item))
                    {
                        bContainsNan = true;
                        break;
                    }
                    if (extremumNum > 0)
                    {
                        minValues = GetNewList(minValues, new List<double>(1) { item }, extremumNum, true);
                        maxValues = GetNewList(maxValues, new List<double>(1) { item }, extremumNum, false);
                    }
                }
                if (bContainsNan == true)
                {
                    minValues = new List<double>();
                    maxValues = new List<double>();
                }
            }
            return new List<double[]>() { minValues.ToArray(), maxValues.ToArray() };
        }
        /// <summary>
        /// Merges both lists and then repeatedly takes out the current min or max. List.Remove
        /// drops only one occurrence, so a duplicate value can fill several slots. Returns at most
        /// extremumNum values, and none when extremumNum is zero or less.
        /// </summary>
        internal static List<double> GetNewList(List<double> oldList, List<double> addList, int extremumNum, bool isMin)
        {
            List<double> allList = new List<double>();
            List<double> extremumList = new List<double>();
            allList.AddRange(oldList);
            allList.AddRange(addList);
            for (int i = 0; i < extremumNum; i++)
            {
                if (allList.Count > 0)
                {
                    double temp = isMin ? allList.Min() : allList.Max();
                    extremumList.Add(temp);
                    allList.Remove(temp);
                }
                else
                {
                    break;
                }
            }
            return extremumList;
        }
        /// <summary>
        /// 滤除极值触发判断，即输入数据个数与极值个数比较生成的布尔值，用于判断是否能滤除极值操作。
        /// </summary>
        /// <param name="sourceLength">输入数据的大小</param>
        /// <param name="extremumNum">极值个数，必须大于等于0</param>
        /// <returns>是否能进行滤除极值操作的布尔变量，只有成立的情况下才能进行滤除极值操作</returns>
        private bool IsApplyExtremeFilter(int sourceLength, int extremumNum)
        {
            // Example: 5 samples with extremumNum 2 pass because 5 > 4; 4 samples don't.
            return (0 == extremumNum ? false : (sourceLength > extremumNum * 2 ? true : false));

        }
    }
}
