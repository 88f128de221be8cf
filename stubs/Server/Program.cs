// Stand-in for the app's remote host, https://dpu08d18e88xq.cloudfront.net: the catalogue, thumbnails and pages
// under wwwroot, and GET / for checkandgo. Its answer is --link when given (empty allowed), else the vertical's page.
var app = WebApplication.Create(args);
string link = app.Configuration["link"];
app.UseStaticFiles();
app.MapGet("/", (HttpRequest request) =>
{
    Console.WriteLine("checkandgo " + request.QueryString);
    return link ?? "https://" + request.Host + request.Query["vertical"] + ".html";
});
app.Run();
