namespace GALLAREN.Communication
{
    /// <summary>
    /// The fields of one echogram ping as a $PCEEE sentence carries them. A struct, so an unused
    /// entry of a header array reads as an empty ping (NumSamples 0, no scale width).
    /// </summary>
    public struct EchogramHeader
    {
        public char Channel;
        public int PingNo;
        public int StartOfScale_mm;
        public int WidthOfScale_mm;
        public int Depth_mm;
        public int SoundVelocity_mm_s;
        public int NumSamples;
        public int NumSampleBytes;
    }
}
