/*
 * A SQL CLR aggregate that returns the total length in seconds of the union of time ranges, so
 * overlapping rows are counted once. Each accumulated range absorbs every stored slot it overlaps;
 * those slots are removed and the grown range is added, which keeps the slot list free of
 * overlaps. Merge does the same for each slot of a partial aggregate. Terminate sums the slot
 * durations and truncates to whole seconds, while Read and Write serialize the list as a count
 * followed by start and end ticks for each slot.
 */
using Microsoft.SqlServer.Server;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Data.SqlTypes;
using System.IO;

/// <summary>
/// Duplicates are harmless because merging an identical range adds nothing, and MaxByteSize -1 lets
/// the serialized slot list grow past 8000 bytes.
/// </summary>
[Serializable]
[SqlUserDefinedAggregate(
    Format.UserDefined,
    IsInvariantToNulls = false,
    IsInvariantToDuplicates = true,
    IsInvariantToOrder = true,
    MaxByteSize=-1)]
public class EffectiveDuration : IBinarySerialize
{
    public EffectiveDuration()
    {
        this.slots = new List<Slot>();
    }

    public void Init()
    {
        if (this.slots == null)
        {
            this.slots = new List<Slot>();
        }

        this.slots.Clear();
    }

    public void Accumulate(SqlDateTime startTime, SqlDateTime endTime)
    {
        // Rows with either bound null contribute nothing.
        if (startTime.IsNull || endTime.IsNull)
        {
            return;
        }

        Slot s = new Slot(startTime.Value, endTime.Value);

        int index = 0;
        while (index < this.slots.Count)
        {
            if (s.Merge(this.slots[index]))
            {
                this.slots.RemoveAt(index); 
                // The scan restarts after each merge because the grown range may now overlap slots
                // already passed. Example: with slots [1,3) and [5,7), the new range [2,6) first
                // becomes [1,6), and the restarted scan then absorbs [5,7) to give [1,7).
                index = 0;
            }
            else
            {
                index++;
            }
        }

        this.slots.Add(s);
    }

    public void Merge(EffectiveDuration other)
    {
        // Slots from other are moved in and mutated, not copied.
        foreach (Slot s in other.slots)
        {
            int index = 0;
            while (index < this.slots.Count)
            {
                if (s.Merge(this.slots[index]))
                {
                    this.slots.RemoveAt(index);
                    index = 0;
                }
                else
                {
                    index++;
                }
            }

            this.slots.Add(s);
        }
    }

    public SqlInt32 Terminate()
    {
        double retval = 0;

        foreach (Slot s in this.slots)
        {
            retval += s.Duration;
        }

        // The cast truncates fractional seconds; for example, 90.7 becomes 90.
        return new SqlInt32((int)retval);
    }

    /// <summary>
    /// Appends to the list that the constructor created; a count of 0 leaves it empty.
    /// </summary>
    public void Read(System.IO.BinaryReader r)
    {
        int count = r.ReadInt32();
        for (int i = 0; i < count; i++)
        {
            Slot s = new Slot();
            s.Read(r);
            this.slots.Add(s);
        }
    }

    public void Write(System.IO.BinaryWriter w)
    {
        w.Write(this.slots.Count);
        foreach (Slot s in this.slots)
        {
            s.Write(w);
        }
    }

    private List<Slot> slots;

    private class Slot : IBinarySerialize, IComparable
    {
        public Slot(DateTime stTime, DateTime endTime)
        {
            this.StartTime = stTime;
            this.EndTime = endTime;
        }
        public Slot()
        {
            this.StartTime = System.DateTime.MinValue;
            this.EndTime = System.DateTime.MinValue;
        }

        public bool IsOverlapped(Slot s)
        {
            // The comparisons are strict, so ranges that only touch, such as [1,3) and [3,5), stay
            // separate slots; their durations still sum correctly.
            return this.StartTime.Ticks < s.EndTime.Ticks && this.EndTime.Ticks > s.StartTime.Ticks;
        }

        public double Duration
        {
            get
            {
                return this.EndTime.Subtract(this.StartTime).TotalSeconds;
            }
        }

        public bool Merge(Slot s)
        {
            if (!this.IsOverlapped(s))
            {
                return false;
            }
            
            // The merged range spans from the earlier start to the later end.
            this.StartTime = this.StartTime < s.StartTime ? this.StartTime : s.StartTime;
            this.EndTime = this.EndTime > s.EndTime ? this.EndTime : s.EndTime;
            return true;
        }

        public void Read(System.IO.BinaryReader r)
        {
            this.StartTime = new DateTime(r.ReadInt64());
            this.EndTime = new DateTime(r.ReadInt64());
        }

        public void Write(System.IO.BinaryWriter w)
        {
            w.Write(this.StartTime.Ticks);
            w.Write(this.EndTime.Ticks);
        }

        public int CompareTo(object obj)
        {
            Slot s = (Slot)obj;
            // Orders slots by start time only.
            return this.StartTime.CompareTo(s.StartTime);
        }

        private System.DateTime StartTime;
        private System.DateTime EndTime;
    }
}
