namespace Lantedor.DirectX
{
    /// <summary>
    /// Constants and useful data for working with Direct3D.
    /// </summary>
    /// <remarks>
    /// Items like video shaders would go here.
    /// </remarks>
    public static class D3DConstants
    {
        /// <summary>
        /// A YUV to RGB conversion matrix (BT.601).
        /// </summary>
        public static float[] Rec601Matrix = new float[]
        {
            1.164f, 0f, 1.596f,
            1.164f, -0.392f, -0.813f,
            1.164f, 2.017f, 0f
        };

        /// <summary>
        /// A YUV to RGB conversion matrix (BT.709).
        /// </summary>
        public static float[] Rec709Matrix = new float[]
        {
            1.164f, 0f, 1.793f,
            1.164f, -0.213f, -0.533f,
            1.164f, 2.112f, 0f
        };
    }
}
