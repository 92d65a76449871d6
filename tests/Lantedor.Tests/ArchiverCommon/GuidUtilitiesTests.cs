/*
 * Checks the conversions between the camera, ghost camera, collection and video-encoder forms of a
 * guid, the tests for each form, the list of candidate camera guids and the guid hashes, using
 * fixed and random guids.
 */
using System;
using Lantedor.Archiver.Common;
using Xunit;

namespace Lantedor.Tests.ArchiverCommon
{
    public class GuidUtilitiesTests
    {
        [Fact]
        public void EachForm_IsRecognized_AndKeepsTheOtherBytes()
        {
            var guid = new Guid("0f8fad5b-d9cb-469f-a165-70867728950e");

            // Each conversion is recognized by its matching test. The camera form differs from the
            // input only in its third group, so the encoder form built from either one is the
            // same.
            Guid camera = GuidUtilities.ToCameraId(guid);
            Assert.True(camera.IsCameraGuid());
            Assert.True(GuidUtilities.ToGhostCameraId(camera).IsGhostCameraGuid());
            Assert.True(GuidUtilities.ToCollectionId(camera).IsCollectionGuid());
            Assert.True(GuidUtilities.ToVideoEncoderId(camera).IsVideoEncoderGuid());
            Assert.False(camera.IsVideoEncoderGuid());
            Assert.Equal(new Guid("0f8fad5b-d9cb-babe-a165-70867728950e"), camera);
            Assert.Equal(GuidUtilities.ToVideoEncoderId(guid), GuidUtilities.ToVideoEncoderId(camera));
            Assert.True(new Guid("00000000-0000-0000-a165-70867728950e").IsVideoUnitGuid());
            Assert.False(guid.IsVideoUnitGuid());
        }

        [Fact]
        public void GetAllPossibleCamGuids_AddsTheInputOnlyWhenItIsNoCameraForm()
        {
            Guid collection = GuidUtilities.ToCollectionId(Guid.NewGuid());

            // A collection id yields three camera-form guids plus the input at index 3; a camera
            // id is not appended, which leaves three.
            Assert.Equal(4, GuidUtilities.GetAllPossibleCamGuids(collection).Count);
            Assert.Equal(collection, GuidUtilities.GetAllPossibleCamGuids(collection)[3]);
            Assert.Equal(3, GuidUtilities.GetAllPossibleCamGuids(GuidUtilities.ToCameraId(collection)).Count);
        }

        [Fact]
        public void Hashes_AreStable_AndHashGuidsIgnoresOrder()
        {
            Guid first = Guid.NewGuid(), second = Guid.NewGuid();

            Assert.Equal(GuidUtilities.HashGuid(first), GuidUtilities.HashGuid(first));
            Assert.NotEqual(first, GuidUtilities.HashGuid(first));
            // HashGuids gives the same result in either order, but a repeated guid does not hash
            // like a pair of distinct ones.
            Assert.Equal(GuidUtilities.HashGuids(first, second), GuidUtilities.HashGuids(second, first));
            Assert.NotEqual(GuidUtilities.HashGuids(first, second), GuidUtilities.HashGuids(first, first));
        }
    }
}
