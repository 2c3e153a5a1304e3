/*
 * Represents one material layer of a structure as an editable, notifying row. While
 * GlassStructure.DoCheck is set, choosing a material number fills the row from the catalogue in
 * BindManager's document data, and a null number clears it. Changing thickness or conductivity
 * recomputes the thermal resistance. ID, thickness, conductivity and resistance changes each end
 * with RecalcGlassStructure.RecalcWallValue for the row's structure kind. Typing a name into a row
 * with no number marks it as user-defined (ID 0).
 */
using System;
using System.ComponentModel;
using System.Runtime.CompilerServices;
using System.Runtime.Serialization;
using Belnedex.Brarerex.AcLoad7.Model.Entity;
using static Belnedex.CommonEntity.Building;

namespace Belnedex.Brarerex.AcLoad7.Presentation.Content.GlassStructure
{
    /// <summary>
    /// 構造体の構成材料（1層）
    /// </summary>
    public class WallMaterialDc : StructureMaterial, INotifyPropertyChanged
    {
        public event PropertyChangedEventHandler PropertyChanged;

        public void NotifyPropertyChanged([CallerMemberName] string propertyName = "")
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }

        /// <summary>
        /// 構造体種別
        /// </summary>
        [DataMember]
        public ComponentTypes StructureKind { get; set; }

        /// <summary>
        /// Kept apart from MaterialID so that null (an empty row) can be told apart from 0
        /// (user-defined); MaterialID stores 0 for both.
        /// </summary>
        private int? id;
        /// <summary>
        /// 材料番号（null:未入力 0:ユーザー定義 それ以外:材料一覧の材料）
        /// </summary>
        [DataMember]
        public int? ID
        {
            get { return id; }
            set
            {
                if (id == value) return;
                id = value;
                base.MaterialID = value ?? 0;
                // Without DoCheck, only the number and MaterialID change and the other fields keep
                // their values.
                if (GlassStructure.DoCheck)
                {
                    if (value == null)
                    {
                        // 行をクリア
                        base.Name = null;
                        base.Thickness = null;
                        base.Lambda = null;
                        base.Gamma = null;
                        base.FileName = null;
                        base.Note = null;
                    }
                    else if (value.Value != 0)
                    {
                        // 材料一覧から名称・熱伝導率・材料図を取得
                        Material material = BindManager.Get("").DocData?.Materials?.Find(x => x.ID == value.Value);
                        // When no catalogue entry matches, the row keeps its earlier name,
                        // conductivity and file.
                        if (material != null)
                        {
                            base.Name = material.Name;
                            base.Lambda = material.Lambda;
                            base.FileName = material.FileName;
                            // The catalogue resistance is used only when the material has no
                            // conductivity; otherwise Gamma is cleared so recalcGamma can derive
                            // it from the thickness.
                            base.Gamma = material.Lambda == null ? material.Gamma : null;
                        }
                        // Also runs for an unmatched number, using whatever thickness and
                        // conductivity the row already has; ID 0 skips the lookup and leaves the
                        // fields for manual entry.
                        recalcGamma();
                    }
                    // The base fields were written directly, bypassing the overriding setters, so
                    // each change is announced here by hand.
                    NotifyPropertyChanged(nameof(Name));
                    NotifyPropertyChanged(nameof(Lambda));
                    NotifyPropertyChanged(nameof(Gamma));
                    NotifyPropertyChanged(nameof(Thickness));
                    NotifyPropertyChanged(nameof(FileName));
                    recalcWallValue();
                }
                NotifyPropertyChanged();
            }
        }

        [DataMember]
        public override string Name
        {
            get { return base.Name; }
            set
            {
                if (base.Name == value) return;
                // Stored before the ID = 0 below; an ID of 0 does no lookup, so the typed name
                // survives while notifications and recalculation still fire.
                base.Name = value;
                // 名称の入力で番号が未入力ならユーザー定義の材料とする
                if (GlassStructure.DoCheck && ID == null && !string.IsNullOrWhiteSpace(value))
                    ID = 0;
                NotifyPropertyChanged();
            }
        }

        [DataMember]
        public override decimal? Thickness
        {
            get { return base.Thickness; }
            set
            {
                if (base.Thickness == value) return;
                base.Thickness = value;
                if (GlassStructure.DoCheck)
                {
                    // Resistance is recomputed before the wall value, so the structure total sees
                    // the new layer resistance.
                    recalcGamma();
                    recalcWallValue();
                }
                NotifyPropertyChanged();
            }
        }

        [DataMember]
        public override decimal? Lambda
        {
            get { return base.Lambda; }
            set
            {
                if (base.Lambda == value) return;
                base.Lambda = value;
                if (GlassStructure.DoCheck)
                {
                    // A conductivity of zero or null makes recalcGamma do nothing, so the previous
                    // resistance stays.
                    recalcGamma();
                    recalcWallValue();
                }
                NotifyPropertyChanged();
            }
        }

        [DataMember]
        public override decimal? Gamma
        {
            get { return base.Gamma; }
            set
            {
                if (base.Gamma == value) return;
                base.Gamma = value;
                // A typed resistance triggers the wall recalculation but is overwritten by the
                // next thickness or conductivity change whenever both are set and the conductivity
                // is non-zero.
                if (GlassStructure.DoCheck)
                    recalcWallValue();
                NotifyPropertyChanged();
            }
        }

        [DataMember]
        public override string FileName
        {
            get { return base.FileName; }
            set
            {
                if (base.FileName == value) return;
                // This setter itself starts no recalculation; the parent's ImageList is rebuilt by
                // SymbolNameDc.SetImageList.
                base.FileName = value;
                NotifyPropertyChanged();
            }
        }

        [DataMember]
        public override string Note
        {
            get { return base.Note; }
            set
            {
                if (base.Note == value) return;
                base.Note = value;
                NotifyPropertyChanged();
            }
        }

        /// <summary>
        /// 熱抵抗 = 厚さ/1000/熱伝導率（小数点以下3桁、四捨五入）
        /// </summary>
        private void recalcGamma()
        {
            // Thickness is taken in millimetres, as the divide by 1000 shows. For example, 25 mm
            // at 2 gives 0.0125, which rounds away from zero to 0.013; a missing value or a zero
            // conductivity leaves Gamma unchanged and raises nothing.
            if (base.Thickness != null && base.Lambda != null && base.Lambda != decimal.Zero)
            {
                base.Gamma = Math.Round(base.Thickness.Value / 1000M / base.Lambda.Value, 3, MidpointRounding.AwayFromZero);
                NotifyPropertyChanged(nameof(Gamma));
            }
        }

        /// <summary>
        /// 構造体の熱貫流率を再計算する
        /// </summary>
        private void recalcWallValue()
        {
            // Passes only the kind, unlike CopyUserData, which passes the symbol itself; rows
            // whose kind is None are skipped.
            if (StructureKind != ComponentTypes.None)
                RecalcGlassStructure.RecalcWallValue(StructureKind);
        }
    }
}
