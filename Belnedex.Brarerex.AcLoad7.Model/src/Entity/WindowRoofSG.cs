using System.Runtime.Serialization;

using Belnedex.CommonEntity;
using static Belnedex.CommonEntity.Building;

namespace Belnedex.Brarerex.AcLoad7.Model.Entity
{
    /// <summary>
    /// 窓SGの算定計算値
    /// </summary>
    [DataContract]
    public class WindowRoofSG : EntityBase
    {
        /// <summary>
        /// Parameterless constructor, kept for serialization.
        /// </summary>
        public WindowRoofSG()
        {
        }

        /// <summary>
        /// Builds one row of calculated values for a single direction and time index. Every
        /// calculated value starts as null.
        /// </summary>
        public WindowRoofSG(DirectionTypes direction, int timeIndex)
        {
            this.Direction = direction;
            this.TimeIndex = timeIndex;

            this.TanTheta = null;
            this.TanGamma = null;
            this.V1_TanGamma = null;
            this.V2_TanGamma = null;
            this.X1 = null;
            this.X2 = null;
            this.X_DivideB = null;
            this.W_TanTheta = null;
            this.Y = null;
            this.Y_DivideH = null;
            this.SG = null;
            this.SG_Louver = null;
        }

        /// <summary>
        /// 方位
        /// </summary>
        [DataMember]
        public DirectionTypes Direction { get; set; }
        /// <summary>
        /// 時刻のインデックス
        /// </summary>
        [DataMember]
        public int TimeIndex { get; set; }
        /// <summary>
        /// tanθ
        /// </summary>
        [DataMember]
        public decimal? TanTheta { get; set; }
        /// <summary>
        /// tanγ
        /// </summary>
        [DataMember]
        public decimal? TanGamma { get; set; }
        /// <summary>
        /// tanγ / v1
        /// </summary>
        [DataMember]
        public decimal? V1_TanGamma { get; set; }
        /// <summary>
        /// tanγ / v2
        /// </summary>
        [DataMember]
        public decimal? V2_TanGamma { get; set; }
        /// <summary>
        /// X1
        /// </summary>
        [DataMember]
        public decimal? X1 { get; set; }
        /// <summary>
        /// X2
        /// </summary>
        [DataMember]
        public decimal? X2 { get; set; }
        /// <summary>
        /// X / B
        /// </summary>
        [DataMember]
        public decimal? X_DivideB { get; set; }
        /// <summary>
        /// W / tanθ
        /// </summary>
        [DataMember]
        public decimal? W_TanTheta { get; set; }
        /// <summary>
        /// Y
        /// </summary>
        [DataMember]
        public decimal? Y { get; set; }
        /// <summary>
        /// Y / H
        /// </summary>
        [DataMember]
        public decimal? Y_DivideH { get; set; }
        /// <summary>
        /// SG
        /// </summary>
        [DataMember]
        public decimal? SG { get; set; }
        /// <summary>
        /// ルーバーの場合のSG
        /// </summary>
        [DataMember]
        public decimal? SG_Louver { get; set; }

    }
}
