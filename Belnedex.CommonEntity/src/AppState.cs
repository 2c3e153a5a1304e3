/*
 * Records, per application type, whether the owning entity is enabled, and keeps only the states
 * that are not true. An untouched or all-enabled state therefore serializes as a null dictionary.
 * The five properties forward to GetValue and SetValue with a fixed type. SetValue expands All
 * into one SetValueSub call per enum member. SetValueSub adds, updates or removes entries and
 * drops the dictionary once it is empty, while GetValue reads any missing entry as true.
 */
using System;
using System.Linq;
using System.Collections.Generic;
using System.Runtime.Serialization;

namespace Belnedex.CommonEntity
{
    /// <summary>アプリケーション状態</summary>
    [Serializable]
    [DataContract]
    public class AppState
    {
        /// <summary>アプリケーションタイプ</summary>
        public enum AppTypes
        {
            /// <summary>未使用(使用しない)</summary>
            None = 0,
            /// <summary>Arepo</summary>
            Arepo = 1,
            /// <summary>BRAREREX ALC</summary>
            BrarerexALC = 2,
            /// <summary>ＭＤＲＡＷ</summary>
            Mdraw = 3,
            /// <summary>DiPS</summary>
            Dips = 4,
            /// <summary>設備配線図等</summary>
            Seacd = 5,
            /// <summary>全て</summary>
            All = -1,
        }

        #region プロパティ

        /// <summary>アプリケーションごとの有効状態（trueの場合は保持しない）</summary>
        [DataMember]
        private Dictionary<AppTypes, bool?> Value { get; set; }

        /// <summary>Arepoで有効化</summary>
        public virtual bool? IsByArepo
        {
            // Each of the five properties below passes a fixed AppTypes member, so they all follow
            // the same rule: a state that was never stored reads as true.
            get { return this.GetValue(AppTypes.Arepo); }
            set { this.SetValue(AppTypes.Arepo, value); }
        }

        /// <summary>BRAREREX ALCで有効化</summary>
        public virtual bool? IsByBrarerexALC
        {
            get { return this.GetValue(AppTypes.BrarerexALC); }
            set { this.SetValue(AppTypes.BrarerexALC, value); }
        }

        /// <summary>ＭＤＲＡＷで有効化</summary>
        public virtual bool? IsByMdraw
        {
            get { return this.GetValue(AppTypes.Mdraw); }
            set { this.SetValue(AppTypes.Mdraw, value); }
        }

        /// <summary>DiPSで有効化</summary>
        public virtual bool? IsByDips
        {
            get { return this.GetValue(AppTypes.Dips); }
            set { this.SetValue(AppTypes.Dips, value); }
        }

        /// <summary>設備配線図等で有効化</summary>
        public virtual bool? IsBySeacd
        {
            get { return this.GetValue(AppTypes.Seacd); }
            set { this.SetValue(AppTypes.Seacd, value); }
        }

        /// <summary>各アプリケーションでのValueを返す</summary>
        /// <param name="appType">有効な値を取得するアプリケーションタイプ</param>
        /// <returns>true：有効、false：無効、null：未設定</returns>
        public virtual bool? GetValue(AppState.AppTypes appType)
        {
            // A missing dictionary and a missing key both read as true, which is why SetValueSub
            // never needs to store true. A stored null comes back as null and a stored false as
            // false.
            if (this.Value == null || this.Value.ContainsKey(appType) == false)

                return true;

            else
                return this.Value[appType];
        }

        /// <summary>各アプリケーションでの有効・無効状態を設定する</summary>
        /// <param name="appType">設定するアプリケーションタイプ、Allの場合は全てのタイプに設定する</param>
        /// <param name="value">true：有効、false：無効、null：未設定</param>
        public virtual void SetValue(AppState.AppTypes appType, bool? value)
        {
            // Enum.GetValues yields every member, None and All included, so All makes seven
            // SetValueSub calls. With true they empty the dictionary; with false or null they
            // leave seven entries, one of them keyed by All itself.
            if (appType == AppTypes.All)
            {
                // すべて
                foreach (var eachType in Enum.GetValues(typeof(AppTypes)))
                {
                    this.SetValueSub((AppState.AppTypes)eachType, value);
                }
            }
            else
            {
                this.SetValueSub(appType, value);
            }
        }

        /// <summary>各アプリケーションでの有効・無効状態を設定する</summary>
        /// <param name="appType">設定するアプリケーションタイプ</param>
        /// <param name="value">true：有効、false：無効、null：未設定</param>
        private void SetValueSub(AppState.AppTypes appType, bool? value)
        {
            // GetValueOrDefault treats null as false, so in every branch false and null are
            // written and true is dropped. Example: SetValue(Arepo, false) on a fresh state
            // creates a one-entry dictionary. A later SetValue(Arepo, true) removes that entry,
            // and because the count then reaches zero, Value returns to null.
            if (Value == null)
            {
                // Value値が未設定の場合
                if (value.GetValueOrDefault() == false)
                {
                    // 新規Valueを作成し、指定した状態情報のみ作成する
                    Value = new Dictionary<AppTypes, bool?>();
                    // The dictionary is created only when there is something to store, so setting
                    // true on a fresh state allocates nothing.
                    Value.Add(appType, value);
                }
                // valueがTrueの場合は実態の値を持たせない
            }
            else if (Value.ContainsKey(appType) == true)
            {
                // 対象アプリケーションの状態が取得済みの場合
                if (value.GetValueOrDefault() == false)
                {
                    // valueがFalse/null⇒更新する
                    Value[appType] = value;
                }
                else
                {
                    // Valueから取り除く
                    Value.Remove(appType);
                    // Going back to null makes a state whose entries were all reset to true
                    // identical to a newly constructed one, both in GetValue results and in
                    // serialized form.
                    if (Value.Count == 0)
                    {
                        // Valueに状態情報が１つも存在しない場合
                        Value = null;
                    }
                }
            }
            else
            {
                // 対象アプリケーションの状態が未取得の場合
                if (value.GetValueOrDefault() == false)
                {
                    // value/False/nullの場合追加する
                    Value.Add(appType, value);
                }
            }
        }

        #endregion

        #region コンストラクタ

        /// <summary>新規作成</summary>
        public AppState()
        { }

        #endregion
    }
}
