using System;
using System.Collections.Generic;
using System.ComponentModel;
using Belnedex.Brarerex.AcLoad7.Model;
using Belnedex.Brarerex.AcLoad7.Model.Entity;

namespace Belnedex.Brarerex.AcLoad7.Presentation.Content.DistrictData
{
    public class DistrictData
    {
    }
}
