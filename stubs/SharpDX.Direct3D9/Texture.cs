// Stand-in for SharpDX.Direct3D9 (not served): a texture whose levels are surfaces held in memory.
using System;

namespace SharpDX.Direct3D9
{
    /// <summary>
    /// The pool is ignored and GetLevelDescription always reports Pool.Default, where Direct3D
    /// reports the texture's own pool; any level can be locked whatever its pool or usage, unlike
    /// Direct3D.
    /// </summary>
    public class Texture : CppObject
    {
        private Surface[] m_levels;

        public Texture(Device device, int width, int height, int levelCount, Usage usage, Format format, Pool pool)
        {
            device.CheckAlive();
            if (levelCount <= 0)
            {
                levelCount = 1;
                for (int size = Math.Max(width, height); size > 1; size /= 2)
                {
                    levelCount++;
                }
            }
            m_levels = new Surface[levelCount];
            for (int level = 0; level < levelCount; level++)
            {
                m_levels[level] = new Surface(new PixelBuffer(Math.Max(1, width >> level), Math.Max(1, height >> level), format));
            }
            Usage = usage;
            NativePointer = NativeObjectTable.Add(this);
        }

        public Usage Usage { get; }

        private Surface[] Levels
        {
            get
            {
                if (m_levels == null)
                {
                    throw new ObjectDisposedException(nameof(Texture));
                }
                return m_levels;
            }
        }

        public SurfaceDescription GetLevelDescription(int level)
        {
            SurfaceDescription description = Levels[level].Description;
            description.Usage = Usage;
            return description;
        }

        /// <summary>
        /// The level's surface; it shares the level's memory, and disposing it gives back only its own reference.
        /// </summary>
        public Surface GetSurfaceLevel(int level)
        {
            return new Surface(Levels[level].Buffer.AddRef());
        }

        public DataRectangle LockRectangle(int level, LockFlags flags)
        {
            return Levels[level].LockRectangle(flags);
        }

        public void UnlockRectangle(int level)
        {
            Levels[level].UnlockRectangle();
        }

        protected override void Dispose(bool disposing)
        {
            if (m_levels != null)
            {
                foreach (Surface level in m_levels)
                {
                    level.Dispose();
                }
                m_levels = null;
                NativeObjectTable.Remove(NativePointer);
            }
            base.Dispose(disposing);
        }
    }
}
