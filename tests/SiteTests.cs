using Xunit;

/// <summary>
/// the program's start (P1-P3): sign in, the canvases on /home, a canvas's surface through the host
/// page, the error page
/// </summary>
public class SiteTests
{
    [Fact]
    public void Sign_in_lists_the_canvases_and_opens_a_canvas()
    {
        var site = new Site();
        Assert.Contains("/signin", site.Get("/home").Url.AbsolutePath);

        var home = site.SignIn("Ada");
        Assert.EndsWith("/home", home.Url.AbsolutePath);
        Assert.Contains("Ada Admin", home.Text);
        foreach (var canvas in new[] { "subjectmanagement", "examinationauthoringandmoderation", "examinationdocumentpack" })
            home.Node("//a[@href='/pages/" + canvas + "']");

        var grid = site.Get("/pages/subjectmanagement");
        Assert.Equal(200, grid.Status);
        Assert.True(grid.Has("pnlSurfaceGrid"));

        Assert.Contains("There is no canvas named nothing", site.Get("/pages/nothing").Text);
    }

    [Fact]
    public void The_error_page_answers()
    {
        var page = new Site().Get("/error");
        Assert.Equal(200, page.Status);
        Assert.Contains("Something went wrong", page.Text);
    }
}
