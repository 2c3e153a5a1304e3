/*
 * Defines a saved set of text import options (character code, delimiter, line-break code, header
 * row count and room column list) and a container that holds the presets in an observable
 * collection. A preset whose Uid is Guid.Empty is shown differently: DisplayName gives "*" plus
 * its name, or "(なし)" when it has no name. Presets are created with a fresh Guid, copied from
 * another preset, or changed in place through Update. The header row count arrives as a string and
 * is parsed with int.Parse.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.Serialization;
using System.ComponentModel.DataAnnotations;

namespace Belnedex.Brarerex.AcLoad7.Model.Entity
{
    [DataContract]
    public class TextDataImportPreset
    {
        public enum CharacterCodes
        {
            [Display(Name = "シフトJIS")]
            シフトJIS = 0,
            [Display(Name = "UTF-8")]
            UTF8 = 1
        }

        public enum Delimiters
        {
            カンマ = 0,
            タブ = 1
        }

        public enum NewLineCodes
        {
            [Display(Name = "CR+LF")]
            CRLF = 0,
            [Display(Name = "LF")]
            LF = 1,
            [Display(Name = "CR")]
            CR = 2
        }

        public enum ImportTeams
        {
            [Display(Name = "すべてのデータを追加(上書きなし)")]
            すべて追加 = 0,
            [Display(Name = "階・室番号・室名が一致する場合は上書き")]
            階_番号_室名_上書き = 1,
            [Display(Name = "階・室番号が一致する場合は上書き")]
            階_番号_上書き = 2,
            [Display(Name = "階・室名が一致する場合は上書き")]
            階_室名_上書き =3
        }

        /// <summary>
        /// new Guid() equals Guid.Empty, so this default preset displays as "(なし)" until it is
        /// named, then as "*" plus the name.
        /// </summary>
        public TextDataImportPreset()
        {
            this.Uid = new Guid();
            this.CharacterCode = CharacterCodes.シフトJIS;
            this.Delimiter = Delimiters.カンマ;
            this.NewLineCode = NewLineCodes.CRLF;
            this.HeaderRowCount = 0;
            this.RoomColList = new List<ImportRoomCols>();
        }

        /// <summary>
        /// Gets a fresh Guid, so DisplayName returns the plain name. int.Parse throws on null,
        /// non-numeric or out-of-range text, and the 0–10 bounds below are not checked here.
        /// </summary>
        public TextDataImportPreset(string name, CharacterCodes? characterCode, Delimiters? delimiter, NewLineCodes? newLineCode, string headerRowCount, List<ImportRoomCols> roomColList)
        {
            Uid = Guid.NewGuid();
            Name = name;
            CharacterCode = characterCode;
            Delimiter = delimiter;
            NewLineCode = newLineCode;
            HeaderRowCount = int.Parse(headerRowCount);
            RoomColList = roomColList;
        }

        /// <summary>
        /// The Uid is copied, so the copy displays like its source. RoomColList is assigned by
        /// reference, so both presets share one list, and BeforeEditUid and IsEdit keep their
        /// defaults.
        /// </summary>
        public TextDataImportPreset(TextDataImportPreset preset)
        {
            this.Uid = preset.Uid;
            this.Name = preset.name;
            this.CharacterCode = preset.CharacterCode;
            this.Delimiter = preset.Delimiter;
            this.NewLineCode = preset.NewLineCode;
            this.HeaderRowCount = preset.HeaderRowCount;
            this.RoomColList = preset.RoomColList;
        }

        [DataMember]
        public Guid Uid { get; set; }
        [DataMember]
        public Guid BeforeEditUid { get; set; }

        string name;
        [DataMember]
        public string Name
        {
            get
            {
                return name;
            }
            set
            {
                name = value;
            }
        }
        public string DisplayName {
            get
            {
                // Guid.Empty is the special display case; any other Uid shows the name as stored,
                // even when it is null.
                if (Uid.Equals(Guid.Empty))
                {
                    if(!String.IsNullOrWhiteSpace(name))
                    {
                        return "*" + name;
                    }
                    else
                    {
                        return TextDataImportPreset.EditPresetName;
                    }
                }
                else
                {
                    return name;
                }
            }
        }
        [DataMember]
        public CharacterCodes? CharacterCode { get; set; }
        [DataMember]
        public Delimiters? Delimiter { get; set; }
        [DataMember]
        public NewLineCodes? NewLineCode { get; set; }
        [DataMember]
        public int HeaderRowCount { get; set; }
        [DataMember]
        public List<ImportRoomCols> RoomColList { get; set; }
        [DataMember]
        public bool IsEdit { get; set; }

        /// <summary>
        /// Replaces every import option but leaves Uid and Name alone; the header count is parsed
        /// the same way as in the constructor and throws on bad text.
        /// </summary>
        public void Update(CharacterCodes? characterCode, Delimiters? delimiter, NewLineCodes? newLineCode, string headerRowCount, List<ImportRoomCols> roomColList)
        {
            CharacterCode = characterCode;
            Delimiter = delimiter;
            NewLineCode = newLineCode;
            HeaderRowCount = int.Parse(headerRowCount);
            RoomColList = roomColList;
        }
        /// <summary>
        /// Bounds for HeaderRowCount; neither the constructors nor Update apply them.
        /// </summary>
        public const int MinHeaderCount = 0;
        public const int MaxHeaderCount = 10;
        public const string EditPresetName = "(なし)";
    }

    [DataContract]
    public class TextDataImportPresetContainer : Belnedex.CommonEntity.EntityBase
    {
        /// <summary>
        /// Starts with an empty collection, so the first SetInitPreset call adds the default
        /// preset.
        /// </summary>
        public TextDataImportPresetContainer()
        {
            this.Items = new System.Collections.ObjectModel.ObservableCollection<TextDataImportPreset>();
        }

        [DataMember]
        public System.Collections.ObjectModel.ObservableCollection<TextDataImportPreset> Items { get; set; }

        /// <summary>
        /// 最初のプリセットの読み込み
        /// </summary>
        public void SetInitPreset()
        {
            // Acts only when there are no presets; a null Items would make Any throw. Items is
            // replaced before the add, so the single default preset goes into a new collection,
            // not into one that an earlier reference to Items still points to.
            if (!Items.Any())
            {
                Items = new System.Collections.ObjectModel.ObservableCollection<TextDataImportPreset>();

                this.Items.Add(new TextDataImportPreset());

            }
        }
    }
}
