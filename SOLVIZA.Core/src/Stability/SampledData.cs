/*
 * Stores samples in a fixed-size ring buffer and keeps one IStatistics object attached to a window
 * of the most recent samples. Add advances the Current index, wrapping it to 0 and marking the
 * buffer full, then moves the attached window forward. SetSamplesInfo and CreateStatistics build
 * the window object. Up to SINGLEQUEUE_LIMIT samples get one TypicalStatistics; larger counts get
 * a TypicalSegmentStatistics with segment boundaries. Add, Clear and the Statistics setter
 * serialize on one lock object.
 */
using System;
using System.Diagnostics;
using System.Collections.Generic;

namespace SOLVIZA.Core.Stability
{
	[DebuggerDisplay("{_Datas.Length}({Capacity}) {Current} {Count}")]
	public class SampledData
	{
		public const int SINGLEQUEUE_LIMIT = 500;

		public const float DATAVALUE_DEFAULT = Single.NaN;

		/// <summary>
		/// A shared instance with no data and head and tail 0. Every new SampledData starts with
		/// it, and Clear skips updating it because its SampledData is null.
		/// </summary>
		public static readonly IStatistics EmptyStatistics = new TypicalStatistics(null, 0, 0);

		#region properties

		public Double[] Datas
		{
			get { return this._Datas; }
			private set
			{
				this._Datas = value;
			}
		}

		/// <summary>
		/// A different positive value reallocates the buffer and fills it with NaN, discarding the
		/// old samples. Zero or negative values are ignored, so a capacity of 0 leaves the empty
		/// initial array.
		/// </summary>
		public int Capacity
		{
			get { return _Capacity; }
			private set
			{
				if (this._Capacity != value && value > 0)
				{
					this._Capacity = value;
					this._Datas = new Double[this._Capacity];
					for (int i = 0; i < this._Capacity; i++)
					{
						this._Datas[i] = Double.NaN;
					}
                    if (this.Count > this._Capacity)
					   this.Count = this._Capacity;
				}
			}
		}

		public int Count
		{
			get { return _Count; }
			private set
			{
				if (value <= 0)
					value = 0;
				if (value > this.Capacity)
					value = this.Capacity;
				this._Count = value;
			}
		}

		public Boolean IsFull
		{
			get;
		  	private set;
		}

		/// <summary>
		/// Reaching Capacity wraps to 0 and sets IsFull. Only the constructor clears IsFull, so it
		/// stays true after the first wrap.
		/// </summary>
		public int Current
		{
			get { return _Current; }
            private set
            {
                if (value < 0)
                    value = 0;
                else if (value >= this.Capacity)
                {
                    this.IsFull = true;
                    value = 0;
                }

                this._Current = value;
            }
		}

		/// <summary>
		/// Null is ignored. Otherwise the window is reattached with Current as its head, even when
		/// the same object is assigned again but belongs to another SampledData.
		/// </summary>
		public IStatistics Statistics
		{
			get { return this._Statistics; }
			set
			{
				if (value != null && (this._Statistics != value || this != value.SampledData))
				{
					lock (this.syncObj)
					{
						this._Statistics = value;
						this._Statistics.Update(this, this.Current);
					}
				}
			}
		}

        #endregion

        #region		 declaration
		 private Object syncObj = new object();

		private double[] _Datas = new Double[0];

		private int _Capacity = 0;

		private int _Count;

		private int _Current = -1;

		private IStatistics _Statistics = EmptyStatistics;
		#endregion

		#region init & destroy

		/// <summary>
		/// 
		/// </summary>
		/// <param name="capacity"></param>
		public SampledData(int capacity)
		{
			this.Capacity = capacity < 0 ? 0 : capacity;
			this.IsFull = false;
		}

		#endregion

		#region Methods

		/// <summary>
		/// Example: with Capacity 2000, Current 1499 and newCount 1200, the tail is 300. M=3 and
		/// L=400 give the list 300, 700, 1100, 1500. The last entry is replaced by 1498 and 1499 is
		/// appended. The tail may be negative before the buffer has wrapped.
		/// </summary>
		public void SetSamplesInfo(int newCount)
		{
			if (this.Count == newCount)
				return;

			if (newCount < 1)
				newCount = 1;
			else if (newCount > Capacity)
				newCount = Capacity;

			this.Count = newCount;
			int head = this.Current;
			int tail = head - this.Count + 1;

			if (Count <= SampledData.SINGLEQUEUE_LIMIT)
			{
				//发起统计数据
				this.Statistics = new TypicalStatistics(this, head, tail);
			}
			else
			{
				//M 为分段数
				int M = (this.Count + SampledData.SINGLEQUEUE_LIMIT - 1) / SampledData.SINGLEQUEUE_LIMIT;
				//L 为 count
				int L = this.Count / M;
				List<int> list = new List<int>(M + 2);
				list.Add(tail);


				for (int i = 0; i < M; i++)
				{
					list.Add(list[i] + L);
				}



				//start = head - count + 1 ~ end = list[i] 
				//start = i * count + 1 ~ end = (i+1) * count



				list[list.Count - 1] = head - 1;
				list.Add(head);


				Statistics = new TypicalSegmentStatistics(this, list.ToArray());
			}
		}

		public void Dispose()
		{
			if (this._Datas != null)
			{
				System.Array.Clear(_Datas, 0, this._Datas.Length);
				this._Datas = null;
			}
		}

		/// <summary>
		/// Samples become NaN, but Current and Count are kept. The attached window is refreshed
		/// only when it belongs to this instance.
		/// </summary>
		public void Clear()
		{
			lock (this.syncObj)
			{
				for (int i = 0; i < this._Capacity; i++)
				{
					this._Datas[i] = Double.NaN;
				}
				if (this._Statistics.SampledData == this)
					this._Statistics.Update(this, this.Current);
			}
		}

		/// <summary>
		/// The first Add moves Current from -1 to 0. The value is stored before the window moves,
		/// so the window's new head points at it.
		/// </summary>
		public void Add(Double value)
		{
			lock (this.syncObj)
			{
				this.Current++;
                if (this.Current >= this.Capacity)
                    this.Current = 0;

				this.Datas[this.Current] = value;

				if (this.Statistics != null)
					this.Statistics.MoveForward();
			}
		}

		/// <summary>
		/// Wraps only once. Offsets must therefore lie within plus or minus Length. For example,
		/// with Current 2, offset -5 and Length 10, the index read is 7.
		/// </summary>
		public double GetOffsetCurrentData(int offset)
		{
			int current = Current + offset;
			if (current < 0)
			{
				current += Datas.Length;
			}
			else if (current >= Datas.Length)
			{
				current -= Datas.Length;
			}
			return Datas[current];
		}

		/// <summary>
		/// Counts consecutive samples backwards from the newest, up to DwellSecond of them. Each
		/// must be within targetTolerance of targetValue and within stabilityTolerance of the
		/// newest sample. The count stops at the first miss, including any NaN sample.
		/// </summary>
		public int GetStabledTime(Double targetValue, Double targetTolerance, Int32 DwellSecond, Double stabilityTolerance)
		{
			int nDwellTime = 0;                            // 稳定时间

			Double data0 = GetOffsetCurrentData(0);

			for (int i = 0; i < DwellSecond; i++)            // 稳定点时间和
			{
				if (Math.Abs(GetOffsetCurrentData(-i) - targetValue) <= targetTolerance            // 标准值的百分比引用
					&& (Math.Abs(GetOffsetCurrentData(-i) - data0) <= stabilityTolerance))
				{
					nDwellTime++;
				}
				else
				{
					break;
				}


			}
			return nDwellTime;
		}

		/// <summary>
		/// 
		/// </summary>
		/// <param name="data"></param>
		/// <param name="count"></param>
		/// <returns></returns>
		public static IStatistics CreateStatistics(SampledData data, int count)
		{
			if (count <= 0)
				count = 1;
			else if (data != null && count > data.Capacity)
				count = data.Capacity;
			else if (count > 50000)
				count = 50000;
			int head = 0;
			int tail = head - count + 1;

			if (count <= SampledData.SINGLEQUEUE_LIMIT)
			{
				//发起统计数据
				return new TypicalStatistics(data, head, tail);
			}
			else
			{
				//M 为分段数
				int M = (count + SampledData.SINGLEQUEUE_LIMIT - 1) / SampledData.SINGLEQUEUE_LIMIT;
				//L 为 count
				int L = count / M;
				List<int> list = new List<int>(M + 2);
				list.Add(tail);

				//start = head - count + 1 ~ end = list[i] 
				//start = i * count + 1 ~ end = (i+1) * count

				for (int i = 0; i < M; i++)
				{
					list.Add(list[i] + L);
				}

				list[list.Count - 1] = head - 1;
				list.Add(head);

				return new TypicalSegmentStatistics(data, list.ToArray());
			}
		}
		#endregion
	}
}
