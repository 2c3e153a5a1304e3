/*
 * Keeps a two-way mapping between item positions (indices) and a separate order (ranks), so items
 * can be reordered or hidden without their indices changing. rankFromIndex holds each index's
 * rank, or -1 once the item has been virtually removed. indexFromRank lists the ranked indices in
 * rank order. OnAdded, OnRemoved and OnReset shift both lists to follow changes to the items,
 * while VirtualMove and VirtualRemove change only the ranking.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace C1.WPF
{
  internal class Ranking
  {
    List<int> rankFromIndex = new List<int>();

    List<int> indexFromRank = new List<int>();

    public int Count
    {
      get { return rankFromIndex.Count; }
    }
    public int RankedCount
    {
      get { return indexFromRank.Count; }
    }

    public int RankFromIndex(int index)
    {
      // An out-of-range index returns -1, the same value that marks a virtually removed item.
      if (index < 0 || rankFromIndex.Count <= index)
      {
        return -1;
      }
      return rankFromIndex[index];
    }
    public int IndexFromRank(int rank)
    {
      if (indexFromRank.Count <= rank)
      {
        return -1;
      }
      return indexFromRank[rank];
    }

    /// <summary>
    /// Gives the item at oldIndex the rank held by the item at newIndex and slides the ranks in
    /// between one step toward the vacated rank. For example, order A,B,C,D becomes B,C,D,A when A
    /// moves to D's rank 3.
    /// </summary>
    public void VirtualMove(int oldIndex, int newIndex)
    {
      var oldRank = rankFromIndex[oldIndex];
      var newRank = rankFromIndex[newIndex];

      if (oldRank < newRank)
      {
        // Ranks between a and b are shifted
        for (int rank = oldRank; rank < newRank; rank++)
        {
          // From indices of ranked items too
          int index = indexFromRank[rank + 1];
          indexFromRank[rank] = index;
          rankFromIndex[index] = rank;
        }

        indexFromRank[newRank] = oldIndex;
        rankFromIndex[oldIndex] = newRank;
      }
      else
      {
        // Ranks between a and b are shifted
        for (int rank = oldRank; newRank < rank; rank--)
        {
          // From indices of ranked items too
          int index = indexFromRank[rank - 1];
          indexFromRank[rank] = index;
          rankFromIndex[index] = rank;
        }

        indexFromRank[newRank] = oldIndex;
        rankFromIndex[oldIndex] = newRank;
      }

      CheckInvariant();
    }

    public void VirtualRemove(int index)
    {
      var rank = rankFromIndex[index];

      // Remove item = shift
      indexFromRank.RemoveAt(rank);
      // The index keeps its slot, marked -1, so later indices are unchanged; ranks above the
      // removed one drop by one.
      rankFromIndex[index] = -1;

      for (int i = 0; i < rankFromIndex.Count; i++)
      {
        if (rank < rankFromIndex[i])
        {
          rankFromIndex[i]--;
        }
      }

      CheckInvariant();
    }

    public void OnAdded(int index, int count)
    {
      for (int i = 0; i < indexFromRank.Count; i++)
      {
        if (index <= indexFromRank[i])
        {
          indexFromRank[i] += count;
        }
      }

      // Ranks at or above index also rise by count, which frees ranks index through index+count-1
      // for the new items.
      for (int i = 0; i < rankFromIndex.Count; i++)
      {
        if (index <= rankFromIndex[i])
        {
          rankFromIndex[i] += count;
        }
      }

      var maxRank = -1;
      for (int i = rankFromIndex.Count - 1; 0 <= i; i--)
      {
        if (rankFromIndex[i] != -1)
        {
          maxRank = rankFromIndex[i];
          break;
        }
      }

      var indexRange = new int[count];
      for (int i = 0; i < count; i++)
      {
        indexRange[i] = i + index;
      }

      indexFromRank.InsertRange(index > indexFromRank.Count ? indexFromRank.Count : index, indexRange);

      // A single new item takes rank index, capped at one past the rank of the last ranked item.
      // For example, index 5 with that rank at 2 gives rank 3. With several items, they take ranks
      // from index onward.
      if (count == 1)
      {
        indexRange[0] = index > maxRank + 1 ? maxRank + 1 : index;
      }
      rankFromIndex.InsertRange(index, indexRange);

      CheckInvariant();
    }

    public void OnAdded(int index, int count, int total)
    {
      // Ignored unless total covers Count plus count. Otherwise it adds count items at index and
      // then appends total - Count more; for example, Count 4, count 2 and total 10 add 2 items,
      // then 4 more at index 6.
      if (total < Count + count)
      {
        return;
      }
      OnAdded(index, count);
      OnAdded(Count, total - Count);

      CheckInvariant();
    }

    public void OnRemoved(int index, int count)
    {
      var removedRanks = new List<int>();
      for (int i = 0; i < count; i++)
      {
        removedRanks.Add(rankFromIndex[i + index]);
      }
      // Ranks are removed from the highest down, so each RemoveAt leaves the positions of the
      // ranks still to be removed intact.
      foreach (var rank in removedRanks.OrderByDescending(r => r))
      {
        indexFromRank.RemoveAt(rank);
      }

      rankFromIndex.RemoveRange(index, count);

      for (int i = 0; i < rankFromIndex.Count; i++)
      {
        if (index <= rankFromIndex[i])
        {
          rankFromIndex[i] -= count;
        }
      }

      for (int i = 0; i < indexFromRank.Count; i++)
      {
        if (index <= indexFromRank[i])
        {
          indexFromRank[i] -= count;
        }
      }

      CheckInvariant();
    }

    public void OnReset(int count)
    {
      rankFromIndex.Clear();
      indexFromRank.Clear();

      for (int i = 0; i < count; i++)
      {
        rankFromIndex.Add(i);
        indexFromRank.Add(i);
      }

      CheckInvariant();
    }

    private void CheckInvariant()
    {
      var firstRemoved = 0;

      for (int index = 0; index < rankFromIndex.Count; index++)
      {
        var rank = rankFromIndex[index];

        if (rank == -1)
        {
          firstRemoved++;
          continue;
        }

        var index2 = indexFromRank[rank];
      }
    }
  }
}
