/*
 * Turns calibration readings of an instrument or switch into ErrorResult records and summary
 * figures: per-point error, worst error, hysteresis, zero and span error, non-linearity,
 * tapped-output variants, and switch set-point, differential-gap and repeatability errors.
 * CalculateError and the four switch methods share one chain. They pick a SegmentError from
 * device.TError using the input either as a percent of the input range (GetInputValuePercent) or
 * as a raw value. They get absolute tolerance limits around a reference value, turn the error into
 * a deviation ratio with GetErrorDeviation, and express the error as the segment's ErrorType asks.
 * The methods that take a TResultProcessPointList walk each cycle, either over all its points or
 * over its UP and DOWN lists paired by ProcessIndex, and keep the worst candidate. All members are
 * static and keep no fields; the only objects changed are the ErrorResult instances returned by
 * GetErrorResult, whose RealError the zero/span methods overwrite.
 */
using System.Collections.Generic;
using System;
using SOLVIZA.Documenting.Base;
using SOLVIZA.Documenting.Common;
using XmasCE.Application.Core;
using SOLVIZA.Module.Common;
using SOLVIZA.Module.Functions;
using SOLVIZA.Documenting.Instruments;

namespace SOLVIZA.Documenting.Error
{
    /// <summary>
    /// 误差计算
    /// <para>实现对误差的一系列计算方法</para>
    /// </summary>
    public class TErrorCalculation
    {
        #region 误差相关

        /// <summary>
        /// 检查误差偏差
        /// </summary>
        /// <param name="toleranceLower">误差点的下限</param>
        /// <param name="toleranceUpper">误差点的上限</param>
        /// <param name="errValue">误差值</param>
        /// <returns></returns>
        public static double GetErrorDeviation(double toleranceLower, double toleranceUpper, double errValue)
        {
            //先判断公差是否有设置，设置了不为0的值,如果全为0，则没有误差偏差
            if (toleranceLower == 0 && toleranceUpper == 0)
                return double.PositiveInfinity;
            //如果下限大于上限,交换一下上下限
            if (toleranceLower > toleranceUpper)
            {
                // Swapping lets the rest of the method rely on toleranceLower <= toleranceUpper,
                // so (0.5, -0.5) is treated as (-0.5, 0.5). For limits on both sides of zero, the
                // error is divided by the limit on its own side. With -0.5 and 0.5, an error of
                // 0.3 gives 0.6 and -0.4 gives 0.8. The result is therefore zero or positive, and
                // a value above 1 lies outside the band.
                double tempvalue = toleranceLower;
                toleranceLower = toleranceUpper;
                toleranceUpper = tempvalue;
            }
            //如果上限为正值,且下限为负值
            if (toleranceLower < 0 && toleranceUpper > 0)
                return errValue > 0 ? errValue / toleranceUpper : errValue / toleranceLower;
            //否则的话上下限同号
            double tempTolerance = 0;
            //上下限均为正值
            if (toleranceLower > 0)
                tempTolerance = toleranceUpper - toleranceLower;
            //否则均为负值
            else
                tempTolerance = toleranceLower - toleranceUpper;
            // When both limits have the same sign, tempTolerance is their distance; it is taken as
            // lower minus upper when the lower limit is not positive, and that branch includes a
            // lower limit of exactly 0. The error is then measured from tempTolerance against the
            // limit on its side. With limits 1 and 3, tempTolerance is 2: an error of 2.5 gives
            // (2.5-2)/(3-2) = 0.5, and 1.5 gives (1.5-2)/(1-2) = 0.5.
            return errValue > tempTolerance ? (errValue - tempTolerance) / (toleranceUpper - tempTolerance) : (errValue - tempTolerance) / (toleranceLower - tempTolerance);
        }
        /// <summary>
        /// 计算误差结果
        /// </summary>
        /// <param name="device">仪表</param>
        /// <param name="input">输入值</param>
        /// <param name="output">输出值</param>
        /// <returns>误差结果</returns>
        public static ErrorResult CalculateError(Instrument device, TValue input, TValue output)
        {
            //声明最大误差
            ErrorResult errorResult = null;
            //获取误差
            TError serror = device.TError;
            //依据误差值确认相应的误差段
            SegmentError sError = serror.GetSegmentError(
                serror.DivideType == ErrorDivideType.Percent ?
                GetInputValuePercent(device.InputRange, input) :
                input.ToDouble());
            //声明误差计算出的误差值
            TValue error = null;
            //声明计算时的误差范围
            TRange testRange = null;
            //声明求容差时的基准输出
            TValue basePoint = null;
            //求误差偏差
            //声明公差下限
            double toleranceLower;
            //声明公差上限
            double toleranceUpper;
            //如果误差中为输入误差
            if (serror.CalType == ErrorCalType.Input)
            {
                //计算理想值
                TValue idealValue = new TValue(device.XferFunction.GetNominalInput(output),
                    input.Decimals);
                //误差相应的基准值为输入值
                basePoint = input;
                //误差为理想值减去输入量程百分比的值
                error = new TValue(idealValue - input, input.Decimals);
                //误差相应的范围为量程范围
                testRange = device.InputRange;
            }
            else
            {
                //基准点求输出名义值
                if (device.XferFunction as TStandardXferFunction != null)
                {
                    // Standard transfer functions are called through their two-argument
                    // GetNominalOutput with true; any other transfer function uses the
                    // one-argument form below. Either way, the nominal output is wrapped with the
                    // output's decimals. It becomes both the reference the error is measured from
                    // and the point the tolerance is taken around.
                    basePoint = new TValue(((TStandardXferFunction)device.XferFunction).GetNominalOutput(input, true), output.Decimals);
                }
                else
                {
                    basePoint = new TValue(device.XferFunction.GetNominalOutput(input), output.Decimals);
                }
                //误差为输出误差
                error = new TValue(output - basePoint, output.Decimals);
                //误差相应的范围为输出范围
                testRange = device.OutputRange;
            }
            //求实际误差计算的误差点的容差限
            sError.Tolerace.GetAbsoluteTolerance(testRange.Span, basePoint, out toleranceLower,
                out toleranceUpper);
            // Both calculation modes meet here. The limits of the chosen segment, taken around
            // basePoint over the span of the matching range, judge the raw error, which TValue
            // converts implicitly to double for this call.
            double errDeviation = GetErrorDeviation(toleranceLower, toleranceUpper, error);
            //求误差值。如果误差类型为 RELATIVETOSPAN,误差计算方法 = 实际计量值(输出)/仪表量程输出
            TValue errorValue = null;
            // Only the three listed ErrorType values assign errorValue; any other value leaves it
            // null in the result.
            switch (sError.ErrorType)
            {
                case ErrorType.RELATIVETOSPAN:
                    // Percent of the range span, kept at 2 decimals: an error of 0.08 on a span of
                    // 16 gives 0.5.
                    errorValue = new TValue(error / testRange.Span * 100, 2);
                    break;
                case ErrorType.RELATIVETOREADING:
                    // Percent of the magnitude of the reference, so the sign follows the error
                    // alone: an error of 0.1 at a reference of -20 gives 0.5.
                    errorValue = new TValue(error / Math.Abs(basePoint) * 100, 2);
                    break;
                case ErrorType.ABSOLUTE:
                    // Absolute errors reuse the raw error's TValue instance instead of creating a
                    // new one.
                    errorValue = error;
                    break;

            }
            // The result carries the segment, both limits, the reference value, the raw error with
            // the range unit, the formatted error with the tolerance unit, and the deviation ratio
            // that CalculateMaxError uses to rank points.
            errorResult = new ErrorResult(sError, toleranceLower,
                toleranceUpper, basePoint, error, testRange.Unit,
                errorValue, sError.Tolerace.ToleranceUnit, errDeviation);
            return errorResult;
        }
        /// <summary>
        /// 检查所有的误差，获取最大的负偏差和最大的正偏差
        /// </summary>
        /// <param name="device">仪表或开关</param>
        /// <param name="resultList">处理点的误差值</param>
        /// <returns>误差</returns>
        public static ErrorResult CalculateMaxError(Instrument device, TResultProcessPointList resultList)
        {
            // Keeps the point with the highest ErrorDeviation over every cycle. The result stays
            // null when there are no cycles or no points.
            ErrorResult maxError = null;
            for (int i = 0; i < resultList.Count; i++)
            {
                // Every point the cycle yields is rated. The strict comparison below keeps the
                // earliest of equal deviations.
                foreach (TResultProcessPoint point in resultList[i])
                {
                    // Uses the plain GetErrorResult(device); the tapped variant further down
                    // passes true instead.
                    ErrorResult tempError = point.GetErrorResult(device);
                    //如果最小值为空，将获取到的误差值设置为最大误差值
                    if (maxError == null)
                        maxError = tempError;
                    else
                    {
                        //否则检查误差是否大于现有误差
                        if (maxError.ErrorDeviation < tempError.ErrorDeviation)
                            maxError = tempError;
                    }
                }
            }
            // Null when no point was rated.
            return maxError;
        }
        /// <summary>
        /// 计算迟滞误差结果
        /// </summary>
        /// <param name="device">开关或仪表</param>
        /// <param name="resultList">结果集</param>
        /// <returns></returns>
        public static ErrorResult CalcMaxHysteresis(Instrument device, TResultProcessPointList resultList)
        {
            //声明最大迟滞误差值
            double errValue = 0;
            //声明迟滞误差
            ErrorResult hysteresis = null;
            // Holds the up point of the worst up/down pair. It stays null when no pair matched,
            // and then the method returns null.
            TResultProcessPoint point = null;
            //输出量与输入量的比率
            double ratio;
            //依据类型，计算输出输入比
            if (device.TError.CalType == ErrorCalType.Input)
                ratio = device.InputRange.Span / device.OutputRange.Span;
            else
                ratio = device.OutputRange.Span / device.InputRange.Span;
            // Each cycle is scanned on its own: its UP and DOWN lists are paired by ProcessIndex,
            // and a cycle missing either list is skipped. The ratio set above converts a
            // difference in the other quantity into the one being compared. In input mode it is
            // input span over output span, for example 100/16 = 6.25; otherwise it is output span
            // over input span.
            for (int i = 0; i < resultList.Count; i++)
            {
                //获取上行值
                List<TResultProcessPoint> upResultProcessPointList = resultList[i, ProcessDirection.UP];
                //获取下行值
                List<TResultProcessPoint> downResultProcessPointList = resultList[i, ProcessDirection.DOWN];
                //如果两个都不为空
                if (upResultProcessPointList != null && downResultProcessPointList != null)
                {
                    //循环查找上下行处理点
                    foreach (TResultProcessPoint upPoint in upResultProcessPointList)
                    {
                        //从向下中找匹配的流程索引点
                        int downIndex = downResultProcessPointList.FindIndex((x) => { return x.ProcessIndex == upPoint.ProcessIndex; });
                        //如果无匹配，继续下一个查询
                        if (downIndex < 0)
                            continue;
                        //获取想用匹配的向下的处理流程
                        TResultProcessPoint downPoint = downResultProcessPointList[downIndex];
                        //如果获取的误差类型为输入
                        double upOutputValue; double downOutputValue;
                        // Both formulas move each direction's reading back to the set value, so
                        // that up and down are compared at the same nominal point. In input mode,
                        // the measured input is shifted by ratio × (nominal output at SetValue
                        // minus measured output).
                        if (device.TError.CalType == ErrorCalType.Input)
                        {
                            //求向上的模拟输出值(输出值+输出量程比*(输出的理想值-实际输出)
                            upOutputValue = ((double)upPoint.InputValue + ratio * ((double)device.XferFunction.GetNominalOutput(upPoint.SetValue.Value) - upPoint.OutputValue));
                            //求向下的模拟输出值
                            downOutputValue = ((double)downPoint.InputValue + ratio * ((double)device.XferFunction.GetNominalOutput(downPoint.SetValue.Value) - downPoint.OutputValue));

                        }
                        else
                        {
                            //公式 x2=a*(x1-x0)+y0 恢复电阻函数方程，在输出误差条件下求输出值
                            upOutputValue = upPoint.OutputValue.Value + ratio * (upPoint.SetValue.Value - upPoint.InputValue.Value);
                            // In output mode, with ratio 0.16, SetValue 50, measured input 50.2
                            // and output 12.05, the corrected output is 12.05 + 0.16 × (50 − 50.2)
                            // = 12.018. tempErr is down minus up. Because the test is <= and
                            // errValue starts at 0, the first matched pair is recorded even when
                            // its difference is 0, and a later pair of equal magnitude replaces an
                            // earlier one.
                            downOutputValue = downPoint.OutputValue.Value + ratio * (downPoint.SetValue.Value - downPoint.InputValue.Value);
                        }
                        //获取误差
                        double tempErr = downOutputValue - upOutputValue;
                        //如果误差绝对值较大
                        if (Math.Abs(errValue) <= Math.Abs(tempErr))
                        {
                            //已标记的误差为当前误差
                            errValue = tempErr;
                            //记录点为当前点
                            point = upPoint;
                        }
                    }
                }
            }
            // The worst pair's up point is run through CalculateError only to obtain its segment,
            // limits, reference value and units. The error, percent and deviation are then
            // replaced with the hysteresis figures.
            if (point != null)
            {
                //声明最大迟滞的误差值
                ErrorResult hysteresisErrorTemp = CalculateError(device, point.InputValue, point.OutputValue);
                //生成误差值
                TValue error = new TValue(errValue, hysteresisErrorTemp.SegmentError.Tolerace.GetToleranceDecimals());
                //计算百分比误差
                TValue errorPercent = null;
                // The percent uses the span that matches the calculation mode: 0.04 on an output
                // span of 16 gives 0.25.
                if (device.TError.CalType == ErrorCalType.Input)
                    errorPercent = error * 100 / device.InputRange.Span;
                else
                    errorPercent = error * 100 / device.OutputRange.Span;
                //误差偏差 = 误差/公差
                double errDeviation = GetErrorDeviation(hysteresisErrorTemp.ToleranceLower, hysteresisErrorTemp.ToleranceUpper, errValue);
                // The deviation judges the signed down-minus-up difference against the up point's
                // limits. When those limits straddle zero, a negative hysteresis is divided by the
                // lower limit.
                hysteresis = new ErrorResult(
                    hysteresisErrorTemp.SegmentError,
                    hysteresisErrorTemp.ToleranceLower,
                    hysteresisErrorTemp.ToleranceUpper,
                    hysteresisErrorTemp.IdealValue,
                    error,
                    hysteresisErrorTemp.AbsoluteErrorUnit,
                    errorPercent,
                    hysteresisErrorTemp.RealErrorUnit, errDeviation);
            }
            // Null when no up point had a down partner with the same ProcessIndex.
            return hysteresis;
        }
        /// <summary>
        /// 检查输出量程起点和量程终点误差
        /// </summary>
        /// <param name="device">仪表或开关</param>
        /// <param name="resultList">结果</param>
        /// <returns>误差结果集</returns>
        public static ErrorResult[] CalcZeroSpanError(Instrument device, TResultProcessPointList resultList)
        {
            //最终量程起点
            ErrorResult zeroError = null;
            //临时记录量程起点最大值
            ErrorResult maxZeroError = null;
            //最终量程终点
            ErrorResult spanError = null;
            //临时记录量程终点最大值
            ErrorResult maxSpanError = null;
            // For each cycle, zero and span errors are estimated for each direction separately.
            // The larger magnitude of the two directions is then compared with the running maxima.
            for (int i = 0; i < resultList.Count; i++)
            {
                // These are reset on every cycle, so a direction missing in this cycle cannot
                // carry over the previous cycle's results.
                ErrorResult upZeroError = null;
                ErrorResult downZeroError = null;
                ErrorResult upSpanError = null;
                ErrorResult downSpanError = null;
                List<TResultProcessPoint> upResultProcessPointList = resultList[i, ProcessDirection.UP];
                List<TResultProcessPoint> downResultProcessPointList = resultList[i, ProcessDirection.DOWN];
                // At least two points are needed to draw a line through the end readings; a list
                // with one point leaves this direction out for the cycle.
                if (upResultProcessPointList != null && upResultProcessPointList.Count > 1)
                {
                    // Up lists are read first-to-last as zero-to-span; the down block reads its
                    // list the other way round.
                    upZeroError = upResultProcessPointList[0].GetErrorResult(device);
                    upSpanError = upResultProcessPointList[upResultProcessPointList.Count - 1].GetErrorResult(device);
                    // ratio is the slope of real error against input between the first and last
                    // points, and it is used to extrapolate both errors to the range ends. With
                    // inputs 10 and 90 and errors 0.02 and 0.10, ratio = 0.08 / 80 = 0.001.
                    double ratio = ((double)upSpanError.RealError - (double)upZeroError.RealError) / ((double)upResultProcessPointList[upResultProcessPointList.Count - 1].InputValue - (double)upResultProcessPointList[0].InputValue);
                    // The zero error is extrapolated to LRV. For a range starting at 0: 0.001 × (0
                    // − 10) + 0.02 = 0.01. This overwrites RealError on the object GetErrorResult
                    // returned; no other field of it is recomputed here.
                    upZeroError.RealError = new TValue(ratio * (device.InputRange.LRV - upResultProcessPointList[0].InputValue) + upZeroError.RealError, upZeroError.RealError.Decimals);
                    // This line must stay after the zero line, because it subtracts the already
                    // extrapolated zero error. For a range ending at 100: 0.001 × (100 − 90) +
                    // 0.10 − 0.01 = 0.10. Moving it earlier would subtract the unextrapolated
                    // first-point error instead.
                    upSpanError.RealError = new TValue(ratio * (device.InputRange.URV - upResultProcessPointList[upResultProcessPointList.Count - 1].InputValue) + upSpanError.RealError - upZeroError.RealError, upSpanError.RealError.Decimals);
                }
                if (downResultProcessPointList != null && downResultProcessPointList.Count > 1)
                {
                    // Down lists start at the top of the range, so the last point supplies the
                    // zero error and the first point the span error. The arithmetic then mirrors
                    // the up block.
                    downZeroError = downResultProcessPointList[downResultProcessPointList.Count - 1].GetErrorResult(device);
                    downSpanError = downResultProcessPointList[0].GetErrorResult(device);
                    double ratio = ((double)downSpanError.RealError - (double)downZeroError.RealError) / ((double)downResultProcessPointList[0].InputValue - (double)downResultProcessPointList[downResultProcessPointList.Count - 1].InputValue);
                    downZeroError.RealError = new TValue(ratio * (device.InputRange.LRV - downResultProcessPointList[downResultProcessPointList.Count - 1].InputValue) + downZeroError.RealError, downZeroError.RealError.Decimals);
                    // As in the up block, this depends on downZeroError.RealError having been
                    // overwritten on the line before.
                    downSpanError.RealError = new TValue(ratio * (device.InputRange.URV - downResultProcessPointList[0].InputValue) + downSpanError.RealError - downZeroError.RealError, downSpanError.RealError.Decimals);
                }

                ErrorResult tempZeroError = null;

                // When both directions are present, the larger magnitude wins; on a tie the down
                // result is taken.
                if (upZeroError != null && downZeroError != null)
                {
                    tempZeroError = Math.Abs(upZeroError.RealError) > Math.Abs(downZeroError.RealError) ? upZeroError : downZeroError;
                }
                else if (upZeroError != null)
                    tempZeroError = upZeroError;
                else if (downZeroError != null)
                    tempZeroError = downZeroError;
                // Across cycles, a new zero error replaces the kept one only if it is strictly
                // larger in magnitude, so the earliest of equal values stays.
                if (tempZeroError != null)
                {
                    if (maxZeroError == null)
                        maxZeroError = tempZeroError;
                    else
                    {
                        if (Math.Abs(tempZeroError.RealError) > Math.Abs(maxZeroError.RealError))
                            maxZeroError = tempZeroError;
                    }
                }
                ErrorResult tempSpanError = null;
                // Span errors are chosen by the same rules as zero errors: the larger magnitude
                // between directions with ties going to down, then only a strictly larger value
                // across cycles.
                if (upSpanError != null && downSpanError != null)
                {
                    tempSpanError = Math.Abs(upSpanError.RealError) > Math.Abs(downSpanError.RealError) ? upSpanError : downSpanError;
                }
                else if (upSpanError != null)
                    tempSpanError = upSpanError;
                else if (downSpanError != null)
                    tempSpanError = downSpanError;
                if (tempSpanError != null)
                {
                    if (maxSpanError == null)
                        maxSpanError = tempSpanError;
                    else
                    {
                        if (Math.Abs(tempSpanError.RealError) > Math.Abs(maxSpanError.RealError))
                            maxSpanError = tempSpanError;
                    }
                }
            }
            zeroError = maxZeroError;
            spanError = maxSpanError;
            // Index 0 is the zero error and index 1 the span error. Either is null when no cycle
            // had a direction with at least two points.
            return new ErrorResult[] { zeroError, spanError };
        }
        /// <summary>
        /// 非线性度	根据最小二乘法的直线方程作为输入输出值计算公式 y=A+B*x
        /// </summary>        
        /// <param name="device">仪表开关</param>
        /// <param name="resultList">结果集</param>
        /// <returns>非线性误差</returns>
        public static double CalcNonLinearity(Instrument device, TResultProcessPointList resultList)
        {
            // Any transfer function type other than the linear one returns this NaN unchanged.
            double nolinearity = double.NaN;
            // pointAmount comes from the configured test point list, not from the results. Each
            // position i in that list is matched to readings by ProcessIndex == i. For each point,
            // the up and down inputs and outputs of every cycle where both directions have it are
            // summed, then divided by 2 × cycleAmount; with 3 cycles, six readings are summed per
            // point.
            if (device.XferFunction.FunType == XferFunType.TLinearityXferFunction)
            {
                //测试点数量
                int pointAmount = device.TestInfo.ProcessSetting.TestPointList.Count;
                //循环测试次数
                int cycleAmount = resultList.Count;
                //平均输入值 宽度
                double[] averageInput = new double[pointAmount];
                //平均输出值 高度
                double[] averageOutput = new double[pointAmount];
                //循环测试点
                for (int i = 0; i < pointAmount; i++)
                {
                    //临时输入值
                    double tempInputValue = 0;
                    //临时输出值
                    double tempOutputValue = 0;
                    //循环测试次数
                    for (int j = 0; j < cycleAmount; j++)
                    {
                        //从循环测试中，获取当前向上的处理流程结果
                        List<TResultProcessPoint> upResultProcessPointList = resultList[j, ProcessDirection.UP];
                        //获取当前循环向下的处理结果
                        List<TResultProcessPoint> downResultProcessPointList = resultList[j, ProcessDirection.DOWN];
                        //获取向上的处理点下表
                        int upIndex = upResultProcessPointList.FindIndex((x) => { return x.ProcessIndex == i; });
                        //获取向下的处理点下表
                        int downIndex = downResultProcessPointList.FindIndex((x) => { return x.ProcessIndex == i; });
                        //如果都找到了
                        if (upIndex >= 0 && downIndex >= 0)
                        {
                            //临时的输入值 = 上下行输入值 相加
                            tempInputValue = tempInputValue + (double)upResultProcessPointList[upIndex].InputValue + (double)downResultProcessPointList[downIndex].InputValue;
                            //临时的输出值 = 上下行输出值 相加
                            tempOutputValue = tempOutputValue + (double)upResultProcessPointList[upIndex].OutputValue + (double)downResultProcessPointList[downIndex].OutputValue;
                        }
                    }
                    //赋平均值，上下行都有，所以乘以2 平均输入值 = ∑（x） 输入值/测试次数 * 2
                    averageInput[i] = tempInputValue / (2 * cycleAmount);
                    //赋平均输出值=∑（y） 输出值/测试次数 * 2
                    averageOutput[i] = tempOutputValue / (2 * cycleAmount);

                }
                //求平均输入值的平方和 : 分母 ∑（xi）
                double sumX2 = 0;
                //求平均输出值的和 : 分子1 ∑（Yi）
                double sumY = 0;
                //声明平均输出值平方和 : 分母 ∑（Yi）X高度(平均输出值平方和)
                double sumY2 = 0;
                //声明平均输入值平方和 : 分子2 ∑（Xi）X宽度(测试业输入X次数)
                double sumX = 0;
                //扣留平均输入输出相成之和 : 分子 ∑（Xi(∑（Yi）)-Yi(∑（Xi）））
                double sumXY = 0;
                // These are the least-squares sums over the averaged points. Go by what each line
                // adds rather than by the names.
                for (int i = 0; i < pointAmount; i++)
                {
                    sumX += averageInput[i];
                    sumX2 += averageInput[i] * averageInput[i];
                    // This adds the plain averaged output, which A and B below use as Σy.
                    sumY2 += averageOutput[i];
                    // This adds squared outputs; the fit below does not read sumY.
                    sumY += averageOutput[i] * averageOutput[i];
                    sumXY += averageInput[i] * averageOutput[i];
                }
                //声明计算的最小二乘法直线方程的结果 ： 一个常数，用于求线性方程的a值
                double A = (sumX2 * sumY2 - sumX * sumXY) / (pointAmount * sumX2 - sumX * sumX);
                //声明计算的最小二乘法直线方程的结果 :实际输入值对应的输出量程斜率k
                double B = (pointAmount * sumXY - sumX * sumY2) / (pointAmount * sumX2 - sumX * sumX);
                //输入量程所占的直线方程量程长度
                double spanX = Math.Abs(B * device.InputRange.Span);
                //声明绝对非线性误差的比率
                double maxDeviationOutput = 0;
                //循环输出误差点
                for (int i = 0; i < pointAmount; i++)
                {
                    //循环减去平均输出值的差值等于偏差
                    double deviationOutput = averageOutput[i] - (A + B * averageInput[i]);
                    // A and B are the intercept and slope of the least-squares line y = A + B·x.
                    // The largest residual keeps its sign, and the strict comparison keeps the
                    // first of equal magnitudes.
                    if (Math.Abs(deviationOutput) > Math.Abs(maxDeviationOutput))
                        maxDeviationOutput = deviationOutput;
                }
                // The worst residual is given as a percent of the fitted output span |B × input
                // span|. With B = 0.16 and an input span of 100 that span is 16, so a residual of
                // 0.024 yields 0.15.
                nolinearity = maxDeviationOutput / spanX * 100;
            }
            return nolinearity;
        }
        #endregion

        #region 开关误差    .
        /// <summary>
        /// 求输入测量百分比
        /// </summary>
        /// <param name="inputRange">输入量程</param>
        /// <param name="inputValue">输入值</param>
        /// <returns>输入百分比</returns>
        public static double GetInputValuePercent(TRange inputRange, TValue inputValue)
        {
            //输入值减去输入起点除以输入量程
            return Math.Round((inputValue - inputRange.LRV) * 100 / inputRange.Span, inputValue.Decimals);
        }
        #endregion

        #region 仪表误差
        /// <summary>
        /// 获取最大动作值分散误差
        /// </summary>
        /// <param name="device">仪表或开关</param>
        /// <returns>最大动作误差</returns>
        public static TValue GetTappingDisplacementTolerance(Instrument device)
        {
            // Only the first error segment's tolerance is used. It is multiplied by the output
            // span and divided by 200, i.e. half of that value read as a percent of the span. A
            // tolerance of 0.5 on a span of 16 gives 0.5 × 16 / 200 = 0.04, kept at the output
            // range's decimals.
            return new TValue(device.TError.Errors[0].Tolerace.GetTolerange() * device.OutputRange.Span / 200, device.OutputRange.Decimals);
        }
        /// <summary>
        /// 从结果集中获取最大动作值分散度
        /// </summary>
        /// <param name="device">仪表或开关</param>
        /// <param name="resultList">结果集</param>
        /// <returns>最大动作误差，如果不存在，则返回空</returns>
        public static TValue GetMaxTappingDisplacement(Instrument device, TResultProcessPointList resultList)
        {
            // Keeps the tapped displacement of largest magnitude over every point of every cycle;
            // null when there are no points.
            TValue rstError = null;
            for (int i = 0; i < resultList.Count; i++)
            {
                foreach (TResultProcessPoint point in resultList[i])
                {
                    // A kept value flagged IsIllegalValue is always replaced by the next one, so a
                    // legal reading later in the list displaces it. Among legal values, only a
                    // strictly larger magnitude replaces the kept one.
                    TValue tempError = point.GetTappedDisplacement();
                    //如果获取到的误差，则作出如下判断
                    if (rstError == null || rstError.IsIllegalValue)
                        rstError = tempError;
                    else
                    {
                        //获取误差的绝值，最大一偏差为最差的误差
                        double maxErrorTemp = Math.Abs(tempError.Value);
                        //若当前最大误差值比记录的误差值大
                        if (Math.Abs(rstError.Value) < Math.Abs(maxErrorTemp))
                            rstError = tempError;
                    }
                }
            }
            // The result may be null, or still an illegal value when no legal reading was seen.
            return rstError;
        }
        /// <summary>
        /// 从结果集中获取最差误差
        /// </summary>
        /// <param name="device">仪表或开关</param>
        /// <param name="resultList">结果集</param>
        /// <returns>最差误差值</returns>
        public static ErrorResult CalculateMaxTappedError(Instrument device, TResultProcessPointList resultList)
        {
            // Same ranking as CalculateMaxError, except that each point's result comes from
            // GetErrorResult(device, true).
            ErrorResult maxError = null;
            for (int i = 0; i < resultList.Count; i++)
            {
                foreach (TResultProcessPoint point in resultList[i])
                {
                    ErrorResult tempError = point.GetErrorResult(device, true);
                    //如果最小值为空，将获取到的误差值设置为最大误差值
                    if (maxError == null)
                        maxError = tempError;
                    else
                    {
                        //否则检查误差是否大于现有误差
                        if (maxError.ErrorDeviation < tempError.ErrorDeviation)
                            maxError = tempError;
                    }
                }
            }
            return maxError;
        }
        /// <summary>
        /// 计算最大迟滞误差，并记录误差百分比
        /// </summary>
        /// <param name="device">仪表</param>
        /// <param name="resultList">结果集</param>
        /// <returns>最大迟滞误差</returns>
        public static ErrorResult CalcMaxTappedHysteresis(Instrument device, TResultProcessPointList resultList)
        {
            //声明最大迟滞误差百分比
            double errValue = 0;
            //声明迟滞误差
            ErrorResult hysteresis = null;
            TResultProcessPoint point = null;
            // Unlike CalcMaxHysteresis, the ratio is always output span over input span, because
            // the correction below shifts OutputSecondValue along the output scale by an
            // input-side difference.
            double ratio = device.OutputRange.Span / device.InputRange.Span;
            // Up and down points are paired by ProcessIndex within each cycle, as in
            // CalcMaxHysteresis. With output span 16 and input span 100, ratio is 0.16. A SetValue
            // of 50, input of 50.5 and OutputSecondValue of 12.1 then correct to 12.1 + 0.16 ×
            // (−0.5) = 12.02.
            for (int i = 0; i < resultList.Count; i++)
            {
                //获取上行值
                List<TResultProcessPoint> upResultProcessPointList = resultList[i, ProcessDirection.UP];
                //获取下行值
                List<TResultProcessPoint> downResultProcessPointList = resultList[i, ProcessDirection.DOWN];
                //如果两个都不为空
                if (upResultProcessPointList != null && downResultProcessPointList != null)
                {
                    //循环查找上下行处理点
                    foreach (TResultProcessPoint upPoint in upResultProcessPointList)
                    {
                        //从向下中找匹配的流程索引点
                        int downIndex = downResultProcessPointList.FindIndex((x) => { return x.ProcessIndex == upPoint.ProcessIndex; });
                        //如果无匹配，继续下一个查询
                        if (downIndex < 0)
                            continue;
                        //获取想用匹配的向下的处理流程
                        TResultProcessPoint downPoint = downResultProcessPointList[downIndex];
                        //求向上的模拟输出值(输出值+输出量程比*(设定值-实际输入)
                        double upOutputValue = ((double)upPoint.OutputSecondValue + ratio * ((double)upPoint.SetValue - (double)upPoint.InputValue));
                        //求向下的模拟输出值
                        double downOutputValue = ((double)downPoint.OutputSecondValue + ratio * ((double)downPoint.SetValue - (double)downPoint.InputValue));
                        //获取误差
                        double tempErr = downOutputValue - upOutputValue;
                        // The pair difference is turned into a percent of the output span. This
                        // percentage is what is compared, and later stored.
                        double tempErrPercent = tempErr / (double)device.OutputRange.Span * 100;
                        //如果误差绝对值较大
                        if (Math.Abs(errValue) <= Math.Abs(tempErrPercent))
                        {
                            //已标记的误差为当前误差
                            errValue = tempErrPercent;
                            //记录点为当前点
                            point = upPoint;
                        }
                    }
                }
            }
            // errValue is already a percent of the output span here. It is used as the error and
            // as the percent in the result, and it is also the value GetErrorDeviation compares
            // with the segment's limits.
            if (point != null)
            {
                //声明最大迟滞的误差值
                ErrorResult hysteresisErrorTemp = point.GetErrorResult(device, true);
                //生成误差值
                TValue maxError = new TValue(errValue, hysteresisErrorTemp.SegmentError.Tolerace.GetToleranceDecimals());
                //误差偏差 = 误差/公差
                double errDeviation = GetErrorDeviation(hysteresisErrorTemp.ToleranceLower, hysteresisErrorTemp.ToleranceUpper, errValue);
                // The reference value, units and limits come from the up point's own tapped
                // result; only the error fields and the deviation are replaced.
                hysteresis = new ErrorResult(
                    hysteresisErrorTemp.SegmentError,
                    hysteresisErrorTemp.ToleranceLower,
                    hysteresisErrorTemp.ToleranceUpper,
                    hysteresisErrorTemp.IdealValue,
                    maxError,
                    hysteresisErrorTemp.AbsoluteErrorUnit,
                    maxError,
                    hysteresisErrorTemp.RealErrorUnit, errDeviation);
            }
            // Null when no up/down pair shared a ProcessIndex.
            return hysteresis;
        }
        /// <summary>
        /// 检查输出量程起点和量程终点误差
        /// </summary>
        /// <param name="device">仪表或开关</param>
        /// <param name="resultList">结果</param>
        /// <returns>误差结果集</returns>
        public static ErrorResult[] CalcTappedZeroSpanError(Instrument device, TResultProcessPointList resultList)
        {
            //最终量程起点
            ErrorResult zeroError = null;
            //临时记录量程起点最大值
            ErrorResult maxZeroError = null;
            //最终量程终点
            ErrorResult spanError = null;
            //临时记录量程终点最大值
            ErrorResult maxSpanError = null;
            // The per-cycle zero/span extrapolation and selection are the same as in
            // CalcZeroSpanError, but every point result is taken from GetErrorResult(device,
            // true).
            for (int i = 0; i < resultList.Count; i++)
            {
                ErrorResult upZeroError = null;
                ErrorResult downZeroError = null;
                ErrorResult upSpanError = null;
                ErrorResult downSpanError = null;
                List<TResultProcessPoint> upResultProcessPointList = resultList[i, ProcessDirection.UP];
                List<TResultProcessPoint> downResultProcessPointList = resultList[i, ProcessDirection.DOWN];
                if (upResultProcessPointList != null && upResultProcessPointList.Count > 1)
                {
                    upZeroError = upResultProcessPointList[0].GetErrorResult(device, true);
                    upSpanError = upResultProcessPointList[upResultProcessPointList.Count - 1].GetErrorResult(device, true);
                    double ratio = ((double)upSpanError.RealError - (double)upZeroError.RealError) / ((double)upResultProcessPointList[upResultProcessPointList.Count - 1].InputValue - (double)upResultProcessPointList[0].InputValue);
                    upZeroError.RealError = new TValue(ratio * (device.InputRange.LRV - upResultProcessPointList[0].InputValue) + upZeroError.RealError, upZeroError.RealError.Decimals);
                    // This subtracts the zero error already overwritten on the line above, so
                    // these two lines must keep their order.
                    upSpanError.RealError = new TValue(ratio * (device.InputRange.URV - upResultProcessPointList[upResultProcessPointList.Count - 1].InputValue) + upSpanError.RealError - upZeroError.RealError, upSpanError.RealError.Decimals);
                }
                if (downResultProcessPointList != null && downResultProcessPointList.Count > 1)
                {
                    // Down lists supply the zero error from their last point and the span error
                    // from their first.
                    downZeroError = downResultProcessPointList[downResultProcessPointList.Count - 1].GetErrorResult(device, true);
                    downSpanError = downResultProcessPointList[0].GetErrorResult(device, true);
                    double ratio = ((double)downSpanError.RealError - (double)downZeroError.RealError) / ((double)downResultProcessPointList[0].InputValue - (double)downResultProcessPointList[downResultProcessPointList.Count - 1].InputValue);
                    downZeroError.RealError = new TValue(ratio * (device.InputRange.LRV - downResultProcessPointList[downResultProcessPointList.Count - 1].InputValue) + downZeroError.RealError, downZeroError.RealError.Decimals);
                    downSpanError.RealError = new TValue(ratio * (device.InputRange.URV - downResultProcessPointList[0].InputValue) + downSpanError.RealError - downZeroError.RealError, downSpanError.RealError.Decimals);
                }

                ErrorResult tempZeroError = null;

                // Ties between directions go to the down result; across cycles only a strictly
                // larger magnitude replaces the kept one.
                if (upZeroError != null && downZeroError != null)
                {
                    tempZeroError = Math.Abs(upZeroError.RealError) > Math.Abs(downZeroError.RealError) ? upZeroError : downZeroError;
                }
                else if (upZeroError != null)
                    tempZeroError = upZeroError;
                else if (downZeroError != null)
                    tempZeroError = downZeroError;
                if (tempZeroError != null)
                {
                    if (maxZeroError == null)
                        maxZeroError = tempZeroError;
                    else
                    {
                        if (Math.Abs(tempZeroError.RealError) > Math.Abs(maxZeroError.RealError))
                            maxZeroError = tempZeroError;
                    }
                }
                ErrorResult tempSpanError = null;
                if (upSpanError != null && downSpanError != null)
                {
                    tempSpanError = Math.Abs(upSpanError.RealError) > Math.Abs(downSpanError.RealError) ? upSpanError : downSpanError;
                }
                else if (upSpanError != null)
                    tempSpanError = upSpanError;
                else if (downSpanError != null)
                    tempSpanError = downSpanError;
                if (tempSpanError != null)
                {
                    if (maxSpanError == null)
                        maxSpanError = tempSpanError;
                    else
                    {
                        if (Math.Abs(tempSpanError.RealError) > Math.Abs(maxSpanError.RealError))
                            maxSpanError = tempSpanError;
                    }
                }
            }

            zeroError = maxZeroError;
            spanError = maxSpanError;

            // The zero error is at index 0 and the span error at index 1; either may be null.
            return new ErrorResult[] { zeroError, spanError };
        }
        /// <summary>
        /// 检查设定点误差，获取设定点
        /// </summary>
        /// <param name="device">开关或仪表</param>
        /// <param name="setpoint">设置点</param>
        /// <param name="maxSetPointDiviation">最大动作误差</param>
        /// <returns>设定点误差</returns>
        public static ErrorResult CalculateSetPointDiviationError(Instrument device,
             TValue setpoint, TValue maxSetPointDiviation)
        {
            //声明误差结果
            ErrorResult errorResult = null;
            //获取误差列表
            TError serror = device.TError;
            //确认获取哪一误差段
            SegmentError sError = serror.GetSegmentError(
             serror.DivideType == ErrorDivideType.Percent ?
            GetInputValuePercent(device.InputRange, setpoint) :
            setpoint.ToDouble());
            //声明误差计算基准值
            TValue setpointRef = setpoint;
            //声明计算时的误差范围
            TRange testRange = device.InputRange;
            //求实际误差计算的误差点的容差限
            double toleranceLower;
            double toleranceUpper;
            // The limits are taken around the set point over the input range span, the same
            // reference used to pick the segment.
            sError.Tolerace.GetAbsoluteTolerance(testRange.Span, setpointRef, out toleranceLower, out toleranceUpper);
            //求偏差比率
            double errDeviation = GetErrorDeviation(toleranceLower, toleranceUpper, maxSetPointDiviation);
            //求误差值。如果误差类型为 RELATIVETOSPAN,误差计算方法 = 实际计量值(输出)/仪表量程输出
            TValue errorValue = null;
            // Percent results here use the input range's decimals, or the set point's decimals for
            // reading-relative values, whereas CalculateError fixes 2 decimals.
            switch (sError.ErrorType)
            {
                case ErrorType.RELATIVETOSPAN:
                    // A deviation of 0.2 on an input span of 40 gives 0.5.
                    errorValue = new TValue(maxSetPointDiviation / testRange.Span * 100, testRange.Decimals);
                    break;
                case ErrorType.RELATIVETOREADING:
                    // A deviation of 0.2 at a set point of -10 gives 2, signed by the deviation
                    // alone.
                    errorValue = new TValue(maxSetPointDiviation / Math.Abs(setpoint) * 100, setpoint.Decimals);
                    break;
                case ErrorType.ABSOLUTE:
                    errorValue = maxSetPointDiviation;
                    break;
            }
            // The set point is stored as the reference value and the given deviation as the raw
            // error.
            errorResult = new ErrorResult(sError, toleranceLower,
                toleranceUpper, setpointRef, maxSetPointDiviation, testRange.Unit,
                errorValue, sError.Tolerace.ToleranceUnit, errDeviation);
            return errorResult;
        }
        /// <summary>
        /// 检查差动“开”触点误差
        /// </summary>
        /// <param name="device">开关或仪表</param>
        /// <param name="setpoint">设置点</param>
        /// <param name="maxDifferentialGap">最大开关差误差</param>
        /// <returns>差动“开”触点误差</returns>
        public static ErrorResult CalculateDifferentialGapError(Instrument device,
            TValue setpoint, TValue maxDifferentialGap)
        {
            //声明误差结果
            ErrorResult errorResult = null;
            //获取误差列表
            TError serror = device.TError;
            //确认获取哪一误差段
            SegmentError sError = serror.GetSegmentError(
             serror.DivideType == ErrorDivideType.Percent ?
            GetInputValuePercent(device.InputRange, setpoint) :
            setpoint.ToDouble());
            //声明误差计算基准值
            TValue setpointRef = setpoint;
            //声明计算时的误差范围
            TRange testRange = device.InputRange;
            //求实际误差计算的误差点的容差限
            double toleranceLower;
            double toleranceUpper;
            // Segment and limit lookup are the same as in CalculateSetPointDiviationError; the
            // value judged is the differential gap passed in.
            sError.Tolerace.GetAbsoluteTolerance(testRange.Span, setpointRef, out toleranceLower, out toleranceUpper);
            //求偏差比率
            double errDeviation = GetErrorDeviation(toleranceLower, toleranceUpper, maxDifferentialGap);
            //求误差值。如果误差类型为 RELATIVETOSPAN,误差计算方法 = 实际计量值(输出)/仪表量程输出
            TValue errorValue = null;
            switch (sError.ErrorType)
            {
                case ErrorType.RELATIVETOSPAN:
                    // A gap of 0.3 on an input span of 60 gives 0.5.
                    errorValue = new TValue(maxDifferentialGap / testRange.Span * 100, testRange.Decimals);
                    break;
                case ErrorType.RELATIVETOREADING:
                    errorValue = new TValue(maxDifferentialGap / Math.Abs(setpoint) * 100, setpoint.Decimals);
                    break;
                case ErrorType.ABSOLUTE:
                    errorValue = maxDifferentialGap;
                    break;

            }
            // The gap itself is stored as the raw error, with the set point as the reference.
            errorResult = new ErrorResult(sError, toleranceLower,
                toleranceUpper, setpointRef, maxDifferentialGap, testRange.Unit,
                errorValue, sError.Tolerace.ToleranceUnit, errDeviation);
            return errorResult;
        }
        /// <summary>
        /// 检查切换设定点点偏差
        /// </summary>
        /// <param name="device">开关或仪表</param>
        /// <param name="setpoint">设置点</param>
        /// <param name="switchingValueAvg">开关切换值平均值</param>
        /// <returns>设定点误差</returns>
        public static ErrorResult CalculateSwitchSetPointDiviationError(Instrument device,
            TValue setpoint, TValue switchingValueAvg)
        {
            //声明误差结果
            ErrorResult errorResult = null;
            //获取误差列表
            TError serror = device.TError;
            //确认获取哪一误差段
            SegmentError sError = serror.GetSegmentError(
             serror.DivideType == ErrorDivideType.Percent ?
            GetInputValuePercent(device.InputRange, setpoint) :
            setpoint.ToDouble());
            //声明误差计算基准值
            TValue setpointRef = setpoint;
            // The deviation is positive when the average switching value lies above the set point:
            // an average of 5.03 against a set point of 5.00 gives 0.03.
            TValue maxSetPointDiviation = switchingValueAvg - setpoint;
            //声明计算时的误差范围
            TRange testRange = device.InputRange;
            //求实际误差计算的误差点的容差限
            double toleranceLower;
            double toleranceUpper;
            // The limits use the set point, not the average, as the reference.
            sError.Tolerace.GetAbsoluteTolerance(testRange.Span, setpointRef, out toleranceLower, out toleranceUpper);
            //求偏差比率
            double errDeviation = GetErrorDeviation(toleranceLower, toleranceUpper, maxSetPointDiviation);
            //求误差值。如果误差类型为 RELATIVETOSPAN,误差计算方法 = 实际计量值(输出)/仪表量程输出
            TValue errorValue = null;
            switch (sError.ErrorType)
            {
                case ErrorType.RELATIVETOSPAN:
                    // A deviation of 0.03 on an input span of 10 gives 0.3.
                    errorValue = new TValue(maxSetPointDiviation / testRange.Span * 100, testRange.Decimals);
                    break;
                case ErrorType.RELATIVETOREADING:
                    errorValue = new TValue(maxSetPointDiviation / Math.Abs(setpoint) * 100, setpoint.Decimals);
                    break;
                case ErrorType.ABSOLUTE:
                    errorValue = maxSetPointDiviation;
                    break;
            }
            errorResult = new ErrorResult(sError, toleranceLower,
                toleranceUpper, setpointRef, maxSetPointDiviation, testRange.Unit,
                errorValue, sError.Tolerace.ToleranceUnit, errDeviation);
            return errorResult;
        }
        /// <summary>
        /// Judges a switching repeatability figure, maxDiff, against the segment chosen by the set
        /// point, but the deviation uses only the upper tolerance limit.
        /// </summary>
        public static ErrorResult CalculateSwitchRepeatability(Instrument device,
            TValue setpoint, double maxDiff)
        {
            //声明误差结果
            ErrorResult errorResult = null;
            //获取误差列表
            TError serror = device.TError;
            //确认获取哪一误差段
            SegmentError sError = serror.GetSegmentError(
             serror.DivideType == ErrorDivideType.Percent ?
            GetInputValuePercent(device.InputRange, setpoint) :
            setpoint.ToDouble());
            //声明误差计算基准值
            TValue setpointRef = setpoint;
            // maxDiff is wrapped with the set point's decimals before it is judged and stored.
            TValue switchRepeatability = new TValue(maxDiff, setpoint.Decimals);
            //声明计算时的误差范围
            TRange testRange = device.InputRange;
            //求实际误差计算的误差点的容差限
            double toleranceLower;
            double toleranceUpper;
            // Both limits are stored in the result, but the deviation call below passes 0 as the
            // lower limit. Traced through GetErrorDeviation with an upper limit of 0.1,
            // tempTolerance is 0 − 0.1 = −0.1, so a repeatability of 0.05 gives (0.05 + 0.1) /
            // (0.1 + 0.1) = 0.75. An upper limit of 0 gives positive infinity.
            sError.Tolerace.GetAbsoluteTolerance(testRange.Span, setpointRef, out toleranceLower, out toleranceUpper);
            //求偏差比率
            double errDeviation = GetErrorDeviation(0, toleranceUpper, switchRepeatability);
            //求误差值。如果误差类型为 RELATIVETOSPAN,误差计算方法 = 实际计量值(输出)/仪表量程输出
            TValue errorValue = null;
            switch (sError.ErrorType)
            {
                case ErrorType.RELATIVETOSPAN:
                    // A repeatability of 0.05 on an input span of 20 gives 0.25.
                    errorValue = new TValue(switchRepeatability / testRange.Span * 100, testRange.Decimals);
                    break;
                case ErrorType.RELATIVETOREADING:
                    errorValue = new TValue(switchRepeatability / Math.Abs(setpoint) * 100, setpoint.Decimals);
                    break;
                case ErrorType.ABSOLUTE:
                    errorValue = switchRepeatability;
                    break;
            }
            // The repeatability is stored as the raw error, and for absolute segments also as the
            // formatted error.
            errorResult = new ErrorResult(sError, toleranceLower,
                toleranceUpper, setpointRef, switchRepeatability, testRange.Unit,
                errorValue, sError.Tolerace.ToleranceUnit, errDeviation);
            return errorResult;
        }
        #endregion

    }
}
