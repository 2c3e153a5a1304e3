namespace Belnedex.Brarerex.AcLoad7.Model
{
}
