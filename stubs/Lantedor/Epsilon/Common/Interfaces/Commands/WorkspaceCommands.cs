// Stand-in for the client workspace's command ids (the host framework is not here): the ids under which the workspace
// registers its commands, by which the controls execute them through the command manager.
using System;

namespace Lantedor.Epsilon.Common.Interfaces.Commands
{
    public static class WorkspaceCommands
    {
        public static readonly Guid AddTaskToFavorites = new Guid("20bbea31-afdf-516b-92a5-b3a6621d4b23");

        public static readonly Guid ChangePassword = new Guid("86d9ff6f-5d68-5170-9afa-08a554383c6f");

        public static readonly Guid ClearAllTiles = new Guid("aacfe268-fe46-4932-ac79-30b809ad0062");

        public static readonly Guid DeleteAllOtherTasks = new Guid("d9c86d04-a000-588c-948c-7ccbefd79d0b");

        public static readonly Guid DeleteAllTasks = new Guid("50c1c832-a6bd-5085-97f0-ec1cc1616db3");

        public static readonly Guid DeleteTask = new Guid("a810335a-73ed-59ff-87f7-b689fb6067a9");

        public static readonly Guid DisplayAbout = new Guid("1ac86b10-cc7b-5c48-914c-46e0e6ab606e");

        public static readonly Guid DisplayOptions = new Guid("1d21348c-3bf9-5ed8-ba2f-18d6a65848fa");

        public static readonly Guid GotoNextContentInCycle = new Guid("742deac9-0c05-4c9e-9483-c07dea2ec179");

        public static readonly Guid GotoPrevContentInCycle = new Guid("c7f1c00a-a154-4b59-8445-30edde965dd4");

        public static readonly Guid Help = new Guid("1a5ce5f2-ca69-5502-b156-7840348f5498");

        public static readonly Guid ModifyPattern = new Guid("d3403c86-c8ad-4713-914a-952e5d971670");

        public static readonly Guid ReloadTask = new Guid("bf0c2e3d-b606-54ec-a9ce-5e5b5a477470");

        public static readonly Guid RemoveTaskFromFavorites = new Guid("14a2c8f4-9ff0-5b04-b3ac-0e59c0c61c0e");

        public static readonly Guid RenameTask = new Guid("66a7ca2b-528e-5045-8c14-9eb1204b05f6");

        public static readonly Guid SaveAllPages = new Guid("fca3cb5c-a7c4-5057-923d-974c03fabb18");

        public static readonly Guid SaveTask = new Guid("0614a217-7f03-5e0f-a10c-f06aa406fa95");

        public static readonly Guid SaveTaskAs = new Guid("ddf6e6e9-c9d6-5425-b982-54859e6b006d");

        public static readonly Guid SaveTileLayout = new Guid("b13f7c07-ff52-57cf-bef2-373c1632cc08");

        public static readonly Guid SendTask = new Guid("29e55358-0532-5584-8540-6e2f827dbc46");

        public static readonly Guid SortPages = new Guid("fa71d07a-114c-5f59-9172-313c51323ee2");

        public static readonly Guid StartGuardTour = new Guid("a2ad4a5d-d484-53a7-85d5-f52bac65bb1e");

        public static readonly Guid StopGuardTour = new Guid("ac86ea4c-a540-56b6-957c-aa431cc02579");

        public static readonly Guid ToggleStartStopCycling = new Guid("eb4209a9-14db-44ab-95ce-7dcc8220a817");

        public static readonly Guid Commit = new Guid("5e3f7d2a-8c41-4b0e-9a6d-2f1c7b8e4d10");

        public static readonly Guid DisplayContent = new Guid("0c9b5a47-3e12-4f6d-8b2a-6d4e1f7a9c21");

        /// <summary>Shows the video of the camera a configuration page displays.</summary>
        public static readonly Guid ShowVideoPreview = new Guid("3d6a2c19-7b4e-4f05-a8c1-92e5d0b7f463");

        public static readonly Guid Rollback = new Guid("b7d2e6f1-4a83-4c59-9e0b-1a3f5c7d8e32");

        /// <summary>Selects tile N of the active page (N above 64 names a monitor).</summary>
        public static readonly Guid SelectTile = new Guid("8783cef1-cf67-5f34-850f-e5e21425f8ff");

        /// <summary>Shows entity N (its logical id) in the selected tile.</summary>
        public static readonly Guid DisplayEntity = new Guid("705a5539-c84f-5cf6-85e2-25eb3a1ae04a");

        /// <summary>Plays camera sequence N in the selected tile.</summary>
        public static readonly Guid DisplaySequence = new Guid("50a101f2-959c-5246-b411-9f90ac7855e7");
    }
}
