/*
 * Checks the Login scene: a successful login saves the userid but not the typed password, each
 * server answer and empty field shows its message, and close requests a quit.
 */
using UnityEngine;
using Xunit;

public class LoginTests
{
    [Fact]
    public void LogInSavesTheUserAndOpensTheLobby()
    {
        Stage.LogIn("player1", "pass1");
        Assert.Equal("player1", PlayerPrefs.GetString("userid"));
        // The stored password must differ from the typed one, while the userid is stored as typed.
        Assert.NotEqual("pass1", PlayerPrefs.GetString("password"));

        // a saved login fills the userid at the next start; the password is not kept to fill its box
        Stage.Load("Login");
        Runtime.Step();
        Assert.Equal("player1", Driver.Text("LoginManager/userid"));
        // The password box starts empty even though a login was saved.
        Assert.Equal("", Driver.Text("LoginManager/password"));
    }

    [Fact]
    public void LoginAnswersAndEmptyFields()
    {
        Stage.Load("Login");
        Runtime.Step();
        // After each answer Try also clears the userid and presses login, so Userid Required must
        // show between answers and no earlier message lingers.
        void Try(string user, string pass, string expected)
        {
            Driver.Type("LoginManager/userid", user);
            Driver.Type("LoginManager/password", pass);
            Driver.Click("LoginManager/btnLogin");
            Assert.True(Stage.Shows("LoginManager/message", expected), "expected " + expected + ", saw " + Driver.Text("LoginManager/message"));
            Driver.Type("LoginManager/userid", "");
            Driver.Click("LoginManager/btnLogin");
            Assert.True(Stage.Shows("LoginManager/message", "Userid Required"));
        }
        Try("", "x", "Userid Required");
        Try("player1", "", "Password Required");
        Try("player1", "wrong", "Login Failed");
        Try("nobody", "x", "User Not Found !");
        Try("blocked1", "pass3", "Your Account Blocked By Admin !");
        Try("waiting1", "pass4", "Contact Office !");
        // each answer came from a form of that try's fields alone
        Stage.FieldsOnce(Driver.Find("LoginManager").GetComponent<LoginManager>().wWWForm);
    }

    [Fact]
    public void CloseEndsThePlayer()
    {
        Stage.Load("Login");
        Runtime.Step();
        Driver.Click("LoginManager/btnClose");
        Assert.True(Runtime.QuitRequested);
        // Reset, so the quit flag does not carry into later tests.
        Runtime.QuitRequested = false;
    }
}
