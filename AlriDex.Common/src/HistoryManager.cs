/*
 * Keeps undo/redo history as two stacks plus a per-key map of the current entry. Register compares
 * a new snapshot with the current one for its key. When they differ, the old current is pushed
 * onto the undo stack, the new one becomes current and the redo stack is cleared. Undo and Redo
 * pop one stack, push the replaced current entry onto the other and make the popped entry current,
 * while IsRestoreing makes Register ignore calls so changes made by event handlers during a
 * restore are not recorded. The transaction variants keep popping while the next entry shares the
 * first one's Transaction, and mutating paths lock SyncObj.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Transactions;
using AlriDex.Common.Logging;
using AlriDex.Common.Logging.Microsoft.Extensions.Logging;

namespace AlriDex.Common
{
    /// <summary>
    /// 汎用的な履歴管理(undo/redo機能)。
    /// </summary>
    /// <remarks>
    /// <para>さまざまな機能に応用可能な、汎用的な履歴（Undo/Redo）管理。</para>
    /// <para>usingでの部分的なRegister停止機能などの便利機能あり。</para>
    /// </remarks>
    public class HistoryManager
    {
        /// <summary>ロガー。</summary>
        private static ILogger logger = CustomLogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType.Name);

        /// <summary>Undo履歴を追加した時のイベント。</summary>
        public event EventHandler<HistoryEventArgs> AddedUndo;

        /// <summary>Redo履歴を追加した時のイベント。</summary>
        public event EventHandler<HistoryEventArgs> AddedRedo;

        /// <summary>最新の履歴情報を更新した時のイベント。</summary>
        public event EventHandler<HistoryEventArgs> UpdatedCurrentHistories;

        /// <summary>
        /// Undo機能の最大履歴数。
        /// </summary>
        public int UndoLimit { get; set; } = 1000;
        /// <summary>
        /// Undo/Redoに保持するバッファサイズ。
        /// UndoLimitを再設定しても、BufferCapacityが大きければ、Undo-redoで再設定したUndoLimitが実現できないため注意が必要。
        /// ただし、あまりBufferCapacityを大きく設定するとConcurrentStackの性能劣化（※）を招く。
        /// ※CopyToの遅さはB-Treeの項目数に比例している。
        /// </summary>
        public int BufferCapacity { get; set; } = 1000;

        /// <summary>Undoバッファ。</summary>
        public ConcurrentStack<HistoryContainer> UndoBuffer { get; set; } = new ConcurrentStack<HistoryContainer>();

        /// <summary>Redoバッファ。</summary>
        public ConcurrentStack<HistoryContainer> RedoBuffer { get; set; } = new ConcurrentStack<HistoryContainer>();
        
        /// <summary>最新の好感を保持するオブジェクト。</summary>
        public ConcurrentDictionary<Object,HistoryContainer> CurrentHistories { get; set; } = new ConcurrentDictionary<Object,HistoryContainer>();

        /// <summary>Register処理を一時停止する。</summary>
        public bool IsSuspendedRegister { get; set; } = false;

        /// <summary>重複起動防止オブジェクト。</summary>
        protected object SyncObj { get; set; } = new object();

        /// <summary>
        /// Registerすることができるかどうかを返す。
        /// </summary>
        public bool CanRegister
        {
            get
            {
                // False while an undo/redo is in progress or while IsSuspendedRegister is set;
                // Register checks this before taking the lock.
                bool Result = (!IsRestoreing && !IsSuspendedRegister);
                return Result;
            }
        }

        /// <summary>
        /// 履歴情報更新中かどうか。
        /// Undo/Redo中ではなく、Register()から呼び出された各Registerメソッド実行中を指す。
        /// </summary>
        public bool IsUpdateHistories { get; set; } = false;

        /// <summary>
        /// 復元中かどうか。
        /// IsRestore==true は、かならず処理をShutdownで終了させること。
        /// Ownerとしてプロパティに初期化時登録させることを推奨。
        /// </summary>
        protected bool IsRestoreing { get; set; } = false;

        /// <summary>
        /// Undo実行中かRedo実行中かを返す。
        /// </summary>
        public bool IsExecutingUndoOrRedo
        {
            get
            {
                // Exposes the protected restore flag, which is set only inside
                // PopAndUpdateCurrentHistories, between taking its lock and its finally block.
                return IsRestoreing;
            }
        }

        /// <summary>
        /// アンドゥできるかどうかを返す。
        /// </summary>
        public bool CanUndo
        {
            get
            {
                return (UndoBuffer.Count != 0);
            }
        }

        /// <summary>
        /// リドゥできるかどうかを返す。
        /// </summary>
        public bool CanRedo
        {
            get
            {
                return (RedoBuffer.Count != 0);
            }
        }

        /// <summary>
        /// 操作履歴を全て消す。
        /// </summary>
        public virtual void ClearHistory()
        {
            // Clears the map and both stacks under the same lock used by Register and by
            // single-step restores, so neither can interleave with the clearing.
            lock (SyncObj)
            {
                CurrentHistories.Clear();
                UndoBuffer.Clear();
                RedoBuffer.Clear();
            }
        }

        /// <summary>
        /// （操作履歴があれば）処理を復元する。
        /// </summary>
        /// <returns>実行された操作オブジェクトの履歴</returns>
        public virtual HistoryContainer Undo()
        {
            // Pops from the undo stack and pushes the replaced current entry onto the redo stack;
            // returns null when there is nothing to undo or the restore fails.
            return this.PopAndUpdateCurrentHistories(UndoBuffer, RedoBuffer);
        }

        /// <summary>
        /// トランザクションを考慮した（操作履歴があれば）処理を復元する。
        /// </summary>
        /// <returns>実行された操作オブジェクトの履歴</returns>
        public virtual List<HistoryContainer> UndoTransaction()
        {
            // Returns every entry popped for one transaction group, newest first; when the undo
            // stack is empty the list holds a single null.
            return this.PopAndUpdateCurrentHistoriesTransaction(UndoBuffer, RedoBuffer);
        }

        /// <summary>
        /// （操作履歴があれば）処理を再実行する。
        /// </summary>
        /// <returns>実行された操作オブジェクトの履歴</returns>
        public virtual HistoryContainer Redo()
        {
            // Mirror of Undo: the redo stack is the source and the undo stack receives the
            // replaced current entry.
            return this.PopAndUpdateCurrentHistories(RedoBuffer, UndoBuffer);
        }

        /// <summary>
        /// トランザクションを考慮した（操作履歴があれば）処理を再実行する。
        /// </summary>
        /// <returns>実行された操作オブジェクトの履歴</returns>
        public virtual List<HistoryContainer> RedoTransaction()
        {
            return this.PopAndUpdateCurrentHistoriesTransaction(RedoBuffer, UndoBuffer);
        }

        /// <summary>
        /// 処理履歴を登録する。InvokeRequired未対応。
        /// </summary>
        /// <param name="latest">対象履歴</param>
        public virtual void Register(HistoryContainer latest)
        {
            // A null snapshot is ignored, since everything after relies on latest.Key.
            if (latest == null) return;
            if (!CanRegister)
            {
                return;
            }

            // The restore flag is checked again under the lock because
            // PopAndUpdateCurrentHistories sets it while holding the same lock.
            lock (SyncObj)
            {
                //Undo/Redo中は登録不要
                if (IsRestoreing)
                {
                    return;
                }

                try
                {
                    HistoryContainer currentHC = null;
                    // The first snapshot for a key only becomes current, with nothing pushed to
                    // undo and redo kept. Example: Register(A) then Register(A') for the same key
                    // leaves undo=[A], current=A', redo empty.
                    if (CurrentHistories.TryGetValue(latest.Key, out currentHC))
                    {
                        //内容が同じである場合は保存不要
                        if (currentHC == latest) return;

                        // Lets handlers of AddedUndo and UpdatedCurrentHistories, raised below,
                        // see that Register is updating; the finally block resets it on every
                        // exit, including the early return on equal entries.
                        this.IsUpdateHistories = true;

                        // Pushes the old current onto undo, raises AddedUndo, trims the stack if
                        // needed and makes latest current.
                        PushAndUpdateCurrentHistories(UndoBuffer, currentHC, latest);
                        //Redo履歴をクリア
                        this.RedoBuffer.Clear();
                    }
                    else
                    {
                        this.UpdateCurrentHistories(latest);
                    }
                }
                catch (Exception ex)
                {
                    ExceptionUtility.ProcessException(ex, "登録に失敗しました。", false);
                }
                finally
                {
                    this.IsUpdateHistories = false;
                }
            }
        }

        /// <summary>
        /// 登録で初期化機と更新する。
        /// </summary>
        /// <param name="latest">定時化より記録</param>
        protected virtual void UpdateCurrentHistories(HistoryContainer latest)
        {
            // Overwrites the current entry for the key; a null latest gives a null key, which
            // ConcurrentDictionary rejects with ArgumentNullException.
            CurrentHistories[latest?.Key]=latest;

            // pushed is null because this event only reports the change of current entry; stack
            // pushes are reported through AddedUndo or AddedRedo.
            UpdatedCurrentHistories?.Invoke(this, new HistoryEventArgs(this, pushed: null, current: latest));
        }

        /// <summary>
        /// 指定したスタックの先頭要素を返し、最新の履歴情報を切り替えて更新する。
        /// </summary>
        /// <param name="source">スタック</param>
        /// <param name="target">次の履歴を格納したスタック</param>
        /// <returns>復元/再実行された履歴</returns>
        protected virtual HistoryContainer PopAndUpdateCurrentHistories(
            ConcurrentStack<HistoryContainer> source,
            ConcurrentStack<HistoryContainer> target)
        {
            // An empty source returns null before taking the lock or setting the restore flag.
            if (source == null || source.Count == 0)
            {
                return null;
            }

            try
            {
                lock (SyncObj)
                {
                    // Set before any event can fire, so Register calls made by handlers of
                    // AddedRedo or UpdatedCurrentHistories are ignored instead of being recorded
                    // as new history.
                    this.IsRestoreing = true;

                    HistoryContainer popHC = null;
                    // TryPop can still fail if the stack emptied after the Count check; popHC then
                    // stays null and is returned as is.
                    if (source.TryPop(out popHC))
                    {
                        // The entry currently held for the popped key is what goes onto target, so
                        // Undo swaps it onto redo and Redo swaps it back. Example: undo=[A],
                        // current=A', redo empty; Undo leaves undo empty, redo=[A'], current=A. If
                        // the key has no current entry the indexer throws KeyNotFoundException and
                        // the catch returns null.
                        this.PushAndUpdateCurrentHistories(target, CurrentHistories[popHC.Key], popHC, true);
                    }

                    return popHC;
                }
            }
            catch (Exception e)
            {
                ExceptionUtility.ProcessException(e, "復元に失敗しました。", false);
                return null;
            }
            finally
            {
                // Reset in finally so an exception cannot leave Register blocked; the debug log
                // then reports the stack and map sizes after each single step.
                this.IsRestoreing = false;
                logger.LogDebug("UndoBuffer.Count {0}, RedoBuffer.Count {1}, currentHistories.Count() {2}",
                    UndoBuffer.Count, RedoBuffer.Count, CurrentHistories.Count());
            }
        }

        /// <summary>
        /// トランザクションを考慮しつつ、指定したスタックの先頭要素を返し、最新の履歴情報を切り替えて更新する。
        /// </summary>
        /// <param name="source">スタック</param>
        /// <returns>復元/再実行された履歴リスト</returns>
        /// <param name="target">次の履歴を格納したスタック</param>
        protected virtual List<HistoryContainer> PopAndUpdateCurrentHistoriesTransaction(
            ConcurrentStack<HistoryContainer> source,
            ConcurrentStack<HistoryContainer> target)
        {
            List<HistoryContainer> result = new List<HistoryContainer>();
            // Only a null source yields an empty list; an empty stack yields a list containing one
            // null.
            if (source == null)
            {
                return result;
            }

            try
            {
                HistoryContainer popHC = this.PopAndUpdateCurrentHistories(source, target);
                result.Add(popHC);

                //次の履歴と同一Transactionから出たかをトランザクションスコープが変化したことから判定する
                if (popHC == null || popHC.Transaction == null)
                {
                    return result;
                }

                // Each pushed entry takes the Transaction of the entry that replaced it, both in
                // Register and during restores, so Register calls sharing a Transaction leave
                // equally tagged entries on top. They are popped until the top entry's Transaction
                // differs by ==. Example: undo=[t1, t1, t0] (top first) pops both t1 entries and
                // leaves t0.
                HistoryContainer nextHC = null;
                while (source.TryPeek(out nextHC) && nextHC.Transaction == popHC.Transaction)
                {
                    result.Add(this.PopAndUpdateCurrentHistories(source, target));
                }
            }
            catch (Exception ex)
            {
                // An exception stops the loop; the entries collected so far are returned instead
                // of the exception propagating.
                ExceptionUtility.DebugException(ex);
            }

            return result;
        }

        /// <summary>
        /// 指定のスタックに現在の履歴情報をPushし、指定した次の履歴情報を切り替える。
        /// <para>pushHC は操作を反映した後に取得した履歴であること。</para>
        /// </summary>
        /// <param name="buffer">追記先のバッファ</param>
        /// <param name="pushHC">Pushする履歴情報</param>
        /// <param name="nextCurrentHC">切り替える次の（現在の）履歴</param>
        /// <param name="isRestore">復元時（AddedUndo or AddedRedo）</param>
        protected virtual void PushAndUpdateCurrentHistories(
            ConcurrentStack<HistoryContainer> buffer,
            HistoryContainer pushHC,
            HistoryContainer nextCurrentHC,
            bool isRestore = false)
        {
            if (buffer != null && pushHC != null && nextCurrentHC != null)
            {
                // Entries whose CanAddBuffer is false are not stacked, but nextCurrentHC still
                // becomes current below.
                if (pushHC.CanAddBuffer)
                {
                    //trasaction情報継承
                    pushHC.Transaction = nextCurrentHC.Transaction;
                    buffer.Push(pushHC);

                    // isRestore is true only when called from PopAndUpdateCurrentHistories, so
                    // AddedRedo is raised on both Undo and Redo, and AddedUndo only from Register.
                    if (isRestore)
                    {
                        this.AddedRedo?.Invoke(this, new HistoryEventArgs(this, pushed: pushHC, current: nextCurrentHC));
                    }
                    else
                    {
                        this.AddedUndo?.Invoke(this, new HistoryEventArgs(this, pushed: pushHC, current: nextCurrentHC));
                    }

                    // Trimming starts when the count passes BufferCapacity but keeps UndoLimit
                    // entries. A ConcurrentStack enumerates from top to bottom, so Take keeps the
                    // newest entries and Reverse lets them be pushed back oldest first, restoring
                    // their order. Example: with both limits at 1000 and 1001 entries, the oldest
                    // entry is dropped.
                    if ((buffer.Count > BufferCapacity))
                    {
                        HistoryContainer[] kept = buffer.Take(this.UndoLimit).Reverse().ToArray();
                        buffer.Clear();
                        foreach (HistoryContainer item in kept)
                        {
                            buffer.Push(item);
                        }
                    }
                }
            }

            // Runs on every call, also when nothing was pushed, so the current map and
            // UpdatedCurrentHistories follow each Register or restore step.
            UpdateCurrentHistories(nextCurrentHC);
        }
    }
}
