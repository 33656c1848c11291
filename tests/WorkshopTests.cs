using System;
using System.IO;
using UnityEngine;
using UnityEngine.UI;
using Valve.Interop;
using Xunit;

public class WorkshopTests : PlayedRoom
{
    /// <summary>
    /// Writes an item under workshop/&lt;id&gt;. roomName.txt holds "Ice: cave!" and every other
    /// file holds a room text.
    /// </summary>
    static void Item(ulong id, params string[] files)
    {
        string dir = Path.Combine(SteamClient.Folder, "workshop", id.ToString());
        Directory.CreateDirectory(dir);
        foreach (string f in files)
            File.WriteAllText(Path.Combine(dir, f), f == "roomName.txt" ? "Ice: cave!" : "2 1 0 0 10 60 0 0 0 0 0 0 0 0 0\n11 0 0 0  14 0 0 0\n");
    }

    /// <summary>
    /// Item 100 is complete, 101 still has its "downloading" marker and 102 lacks roomName.txt.
    /// Standard error is captured over the restart and set back even if the restart throws.
    /// </summary>
    string SyncAtStart()
    {
        Item(100, "roomName.txt", "Ice cave.room");
        Item(101, "roomName.txt", "Ice cave.room", "downloading");
        Item(102, "Ice cave.room");
        StringWriter log = new StringWriter();
        TextWriter error = Console.Error;
        Console.SetError(log);
        try
        {
            RestartGame();
        }
        finally
        {
            Console.SetError(error);
        }
        return log.ToString();
    }

    [Fact]
    public void AtStartInstalledItemsWithARoomNameAreCopiedAndOthersSkipped()
    {
        string log = SyncAtStart();
        // The name "Ice: cave!" gives the folder and file "Ice cave", with ':' and '!' dropped.
        Assert.True(File.Exists(MainConsts.WORKSHOP_DIR + "/Ice cave/Ice cave.room"));
        Assert.True(File.Exists(MainConsts.WORKSHOP_DIR + "/Ice cave/roomName.txt"));
        // Items 101 and 102 are skipped, so there is only one folder.
        Assert.Single(Directory.GetDirectories(MainConsts.WORKSHOP_DIR));
        Assert.Contains("workshop item 101 not installed", log);
        Assert.Contains("room name doesnt exist for item 102", log);
    }

    [Fact]
    public void AWorkshopRoomWithoutARoomFileReturnsToTheRooms()
    {
        // The item has only the name file and no room file.
        Item(100, "roomName.txt");
        RestartGame();
        Click("Play");
        Click("Workshop rooms");
        Click("Ice cave");
        Assert.IsType<com.torvevio.TQ.RoomsDialogPage>(Page);
        Assert.NotNull(Drawn("Level: Workshop rooms"));
    }

    [Fact]
    public void TheCloneDialogListsTheWorkshopRoomsAndPickingOneAddsItToTheEditor()
    {
        SyncAtStart();
        Click("Room editor");
        Do("press ButtonCloneWorkshop");
        Assert.Contains("item 1 \"Ice cave\"", Do("screen"));
        Do("pick 1");
        // The room file is copied unchanged into the editor rooms.
        Assert.Equal(File.ReadAllText(MainConsts.WORKSHOP_DIR + "/Ice cave/Ice cave.room"), File.ReadAllText(EditorLevelManager.ROOMS_DIR + "/Ice cave.room"));
    }

    [Fact]
    public void AWorkshopRoomPlaysTheItemsFileAndItsEditorCopyTheEditorsOwn()
    {
        SyncAtStart();
        Click("Room editor");
        Do("press ButtonCloneWorkshop", "pick 1", "pick 1", "press ButtonParams", "set TimeInputField 33", "press ButtonSaveParams", "press ButtonBack");
        Enter("Workshop rooms", "Ice cave", "Ice cave");
        // The workshop room keeps its own time of 60, while the editor copy got 33.
        Assert.NotNull(Drawn("60"));

        RestartGame();
        Enter("Editor rooms", "Ice cave", "Ice cave");
        Assert.NotNull(Drawn("33"));
    }

    /// <summary>
    /// Creates an empty editor room, picks the first entry and shares it, waiting 30 frames for the
    /// result.
    /// </summary>
    void Share(string room)
    {
        EditorLevelManager.getInstance().createEmpty(room);
        Click("Room editor");
        Do("pick 1");
        Do("press ButtonShare", "wait 30");
    }

    [Fact]
    public void SharingARoomUploadsItsFilesAndPreviewAsAWorkshopItem()
    {
        EditorLevelManager.getInstance().createEmpty("Alpha");
        File.WriteAllBytes(EditorLevelManager.getInstance().getPreviewPath("Alpha"), new byte[] { 0xFF, 0xD8, 0xFF, 0xD9 });
        Share("Alpha");
        // The first upload goes to uploads/1, and title.txt and roomName.txt both hold the room
        // name.
        string item = Path.Combine(SteamClient.Folder, "uploads", "1");
        foreach (string file in new[] { "Alpha.room", "Alpha.desc", "Alpha.jpg" })
            Assert.True(File.Exists(Path.Combine(item, file)), file);
        Assert.Equal("Alpha", File.ReadAllText(Path.Combine(item, "roomName.txt")));
        Assert.Equal("Alpha", File.ReadAllText(Path.Combine(item, "title.txt")));
        Assert.Equal(string.Empty, GameObject.Find("TextErrorMessage").GetComponent<Text>().text);
    }

    [Fact]
    public void AFailedShareShowsItsMessageUnderTheList()
    {
        // Without a preview file the upload fails and the Steam result shows in the error text.
        Share("No preview");
        Assert.Equal("The room could not be shared: k_EResultFileNotFound", GameObject.Find("TextErrorMessage").GetComponent<Text>().text);
    }
}
