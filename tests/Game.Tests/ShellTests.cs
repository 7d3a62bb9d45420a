using System;
using System.IO;
using System.Net.Http;
using UnityEngine;
using Xunit;

public class ShellTests
{
    [Fact]
    public void MainShowsLoginProbesClosesPopupsAndLogsIn()
    {
        Stage.Load("Main");
        Runtime.Step();
        const string login = "GameManagers/DialogHolder/LoginObj(Clone)";
        Assert.True(Driver.Find(login + "/btnLogin").activeInHierarchy);

        // the probe: every 3 s it says whether the page answers; GameStop once on the loss, GameStart once on the return
        var gms = GameManagers.gms;
        var output = new StringWriter();
        var console = Console.Out;
        Console.SetOut(output);
        try
        {
            Assert.True(Driver.WaitFor(() => output.ToString().Contains("internet Connected.."), 5));
            Assert.False(gms.isTimeToCheckInternet);
            Stage.Offline(true);
            Assert.True(Driver.WaitFor(() => gms.isTimeToCheckInternet, 8), "no GameStop on the loss");
            int lost = output.ToString().Split("internet Not Connect..").Length;
            Assert.True(Driver.WaitFor(() => output.ToString().Split("internet Not Connect..").Length > lost, 5), "the probe stopped");
            Assert.True(gms.isTimeToCheckInternet);
            Stage.Offline(false);
            Assert.True(Driver.WaitFor(() => !gms.isTimeToCheckInternet, 8), "no GameStart on the return");
            // a page that fails only after 4 s (longer than the probe's 3 s) is still seen as lost
            Stage.Offline(true, 4000);
            Assert.True(Driver.WaitFor(() => gms.isTimeToCheckInternet, 12), "no GameStop on a slow loss");
        }
        finally
        {
            Console.SetOut(console);
            Stage.Offline(false);
        }

        // the internet popups' OK buttons close them (nothing in code opens the bet popup: it is shown as an opener would)
        gms.openInternetPopup();
        Assert.True(Driver.WaitFor(() => gms.NetPopup.transform.localScale.x == 1, 2));
        Driver.Click("GameManagers/InternetPopupInfo/NetPopup/btnOk");
        Assert.True(Driver.WaitFor(() => !gms.InternetPopupInfo.activeSelf, 2));
        gms.InternetPopupBetInfo.SetActive(true);
        gms.NetPopupBet.transform.localScale = Vector3.one;
        Driver.Click("GameManagers/InternetPopupBetInfo/NetPopupBet/btnOkBet");
        Assert.True(Driver.WaitFor(() => !gms.InternetPopupBetInfo.activeSelf, 2));
        Assert.Equal(0, gms.NetPopupBet.transform.localScale.x);

        // a login goes on to the Lobby, as LoginManager does
        Driver.Type(login + "/userid", "shell1");
        Driver.Type(login + "/password", "pass1");
        Driver.Click(login + "/btnLogin");
        Assert.True(Stage.InScene("Lobby"), "the lobby did not load");
    }

    [Fact]
    public void MyPracticeAddsACardAndSlidesTheRowBack()
    {
        Stage.Load("MyPractice");
        Runtime.Step();
        var content = (RectTransform)Driver.Find("MyPractice/content").transform;
        Assert.NotEqual(Vector2.zero, content.anchoredPosition);
        Driver.Click("MyPractice/btnADD");
        Assert.Equal(1, content.childCount);
        Assert.NotNull(content.GetChild(0).GetComponent<MyPracticeCard>());
        Assert.True(Driver.WaitFor(() => content.anchoredPosition.Equals(Vector2.zero), 2), "the row did not slide back");
    }
}
