using Lantedor.Media.Common;
using System;
using System.Collections.Generic;

namespace Lantedor.Nvidia
{
    /// <summary>
    /// Represents a GPU with all IDs necessary to identify it as a NVIDIA logical
    /// GPU, an NVIDIA display driver GPU and a Physical GPU
    /// </summary>
    public class NvidiaGpuInfo
    {
        unsafe NvLogicalGpuHandle__* m_nvApiLogicalDeviceId; // NVAPI GPU logical handle

        unsafe NvDisplayHandle__* m_nvApiDisplayDeviceId; // NVAPI GPU display driver handle
        /// <summary>
        /// One logical GPU can span several physical GPUs, so this holds every physical handle on
        /// the card rather than a single one.
        /// </summary>
        List<IntPtr> m_nvApiPhysicalDeviceIds; // List of physical IDs on the card
        /// <summary>
        /// A list because one GPU may map to more than one WDDM adapter.
        /// </summary>
        List<int> m_d3DAdapterIds; // ID(s) of the ADAPTER related to the GPU in WDDM
        int m_cudaDevice;       // CUDA device
        GpuDeviceDescription m_description;     // Board name and series
        string m_driver;        // Driver version

        public NvidiaGpuInfo()
        {
            // Both lists are created empty here, so a new instance never exposes a null list until
            // a caller replaces it through the setter.
            m_nvApiPhysicalDeviceIds = new List<IntPtr>();
            m_d3DAdapterIds = new List<int>();
        }

        public unsafe NvLogicalGpuHandle__* NvApiLogicalDeviceId
        {
            get { return m_nvApiLogicalDeviceId; }
            set { m_nvApiLogicalDeviceId = value; }
        }


        public unsafe NvDisplayHandle__* NvApiDisplayDeviceId
        {
            get { return m_nvApiDisplayDeviceId; }
            set { m_nvApiDisplayDeviceId = value; }
        }

        /// <summary>
        /// The setter replaces the whole list, and the getter returns the live list, so callers
        /// that add to it change this instance.
        /// </summary>
        public List<IntPtr> NvApiPhysicalDeviceIds
        {
            get { return m_nvApiPhysicalDeviceIds; }
            set { m_nvApiPhysicalDeviceIds = value; }
        }

        public List<int> D3DAdapterIds
        {
            get { return m_d3DAdapterIds; }
            set { m_d3DAdapterIds = value; }
        }

        public int CudaDevice
        {
            get { return m_cudaDevice; }
            set { m_cudaDevice = value; }
        }

        public GpuDeviceDescription Description
        {
            get { return m_description; }
            set { m_description = value; }
        }

        public string Driver
        {
            get { return m_driver; }
            set { m_driver = value; }
        }
    }
}
