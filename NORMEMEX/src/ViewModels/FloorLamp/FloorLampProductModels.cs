namespace NORMEMEX.ViewModels.FloorLamp
{
    /// <summary>
    /// Floor-lamp device subtypes the pages treat apart: GreenReserved has no ALS, PIR or swarm.
    /// </summary>
    public enum FloorLampProductModels
    {
        GreenReserved = 2,
    }
}
