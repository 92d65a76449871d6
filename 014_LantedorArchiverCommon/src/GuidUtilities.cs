/*
 * Derives related identifiers for one device from a single Guid by overwriting bytes 6 and 7 of
 * its ToByteArray form with a fixed marker pair, and tells a Guid's kind by reading that pair
 * back. The To* methods and Is* checks use the same pairs, so ToCameraId(g).IsCameraGuid() holds
 * for any g, and converting between kinds keeps the other fourteen bytes. Two hashing helpers
 * build new Guids from MD5 digests.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Security.Cryptography;
using Lantedor.Utils;

namespace Lantedor.Archiver.Common
{
    public static class GuidUtilities
    {
        /// <summary>
        /// Returns the encoder, ghost camera and camera forms in that order, then the input itself
        /// only when it is none of them. A collection-form Guid yields four entries; a camera-form
        /// Guid yields three.
        /// </summary>
        public static List<Guid> GetAllPossibleCamGuids(Guid baseGuid)
        {
            var possibleGuids = new List<Guid>(4);
            possibleGuids.Add(ToVideoEncoderId(baseGuid));
            possibleGuids.Add(ToGhostCameraId(baseGuid));
            possibleGuids.Add(ToCameraId(baseGuid));

            if (!possibleGuids.Contains(baseGuid))
            {
                possibleGuids.Add(baseGuid);
            }

            return possibleGuids;
        }

        public static bool IsCameraGuid(this Guid guid)
        {
            byte[] arrByte = guid.ToByteArray();
            return arrByte[6] == 0xBE && arrByte[7] == 0xBA;
        }

        public static bool IsCollectionGuid(this Guid guid)
        {
            byte[] arrByte = guid.ToByteArray();
            return arrByte[6] == 0x11 && arrByte[7] == 0xC0;
        }

        public static bool IsGhostCameraGuid(this Guid guid)
        {
            byte[] arrByte = guid.ToByteArray();
            return arrByte[6] == 0xFF && arrByte[7] == 0xFF;
        }

        public static bool IsVideoEncoderGuid(this Guid guid)
        {
            byte[] arrByte = guid.ToByteArray();
            return arrByte[6] == 0x00 && arrByte[7] == 0x00;
        }

        /// <summary>
        /// Requires the first eight bytes to be zero, so every Guid that passes this also passes
        /// IsVideoEncoderGuid.
        /// </summary>
        public static bool IsVideoUnitGuid(this Guid guid)
        {
            byte[] arrByte = guid.ToByteArray();
            return arrByte[0] == 0x00 && arrByte[1] == 0x00 && arrByte[2] == 0x00 && arrByte[3] == 0x00
                && arrByte[4] == 0x00 && arrByte[5] == 0x00 && arrByte[6] == 0x00 && arrByte[7] == 0x00;
        }

        /// <summary>
        /// Returns the user-defined camera Guid from any other guid we have
        /// </summary>
        /// <param name="encoderId">The encoder Id</param>
        /// <returns>The camera Id</returns>
        public static Guid ToCameraId(Guid encoderId)
        {
            // ToByteArray gives a fresh array, so changing it leaves encoderId as it was; the same
            // holds for the other To* methods.
            byte[] arrByte = encoderId.ToByteArray();

            // Build the camera Guid 
            arrByte[6] = 0xBE;
            arrByte[7] = 0xBA;

            return new Guid(arrByte);
        }

        /// <summary>
        /// Generates a ghost camera ID from an encoder ID.
        /// </summary>
        /// <param name="encoderId"></param>
        /// <returns>The generated ID.</returns>
        public static Guid ToGhostCameraId(Guid encoderId)
        {
            byte[] arrByte = encoderId.ToByteArray();

            // Build the camera Guid 
            arrByte[6] = 0xFF;
            arrByte[7] = 0xFF;

            return new Guid(arrByte);
        }

        /// <summary>
        /// Returns the LPDeviceGuid from any other guid we have
        /// </summary>
        /// <param name="encoderId">The encoder Id</param>
        /// <returns>The video encoder id</returns>
        public static Guid ToVideoEncoderId(Guid encoderId)
        {
            byte[] arrByte = encoderId.ToByteArray();

            // Build the video encoder Guid 
            arrByte[6] = 0x00;
            arrByte[7] = 0x00;

            return new Guid(arrByte);
        }

        /// <summary>
        /// Generates a collection ID from an encoder ID.
        /// </summary>
        /// <param name="encoderId"></param>
        /// <returns>The generated ID.</returns>
        public static Guid ToCollectionId(Guid encoderId)
        {
            byte[] arrByte = encoderId.ToByteArray();

            // Build the collection Guid 
            arrByte[6] = 0x11;
            arrByte[7] = 0xC0;

            return new Guid(arrByte);
        }

        /// <summary>
        /// Create a new unique Guid from the given Guid using the MD5 algorithm
        /// </summary>
        /// <param name="guid">The Guid to create a new Guid from</param>
        /// <returns>The newly created Guid</returns>
        public static Guid HashGuid(Guid guid)
        {
            // MD5 yields exactly 16 bytes, the size the Guid constructor needs, and the same input
            // always gives the same result.
            return new Guid(MD5.Create().ComputeHash(guid.ToByteArray()));
        }

        /// <summary>
        /// Merge the two given guids into a new Guid using the Exclusive OR operator
        /// </summary>
        /// <param name="guid1">First Guid</param>
        /// <param name="guid2">Second Guid</param>
        /// <returns>The Guid resulting of the merge of the two Guid</returns>
        public static Guid HashGuids(Guid guid1, Guid guid2)
        {
            // XOR does not depend on order, so HashGuids(a, b) equals HashGuids(b, a); Xor changes
            // guid1Array in place and returns it before hashing.
            var guid1Array = new BitArray(guid1.ToByteArray());
            var guid2Array = new BitArray(guid2.ToByteArray());

            return new Guid(MD5.Create().ComputeHash(guid1Array.Xor(guid2Array).ToByteArray()));
        }
    }
}
