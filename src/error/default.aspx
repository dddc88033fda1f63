<%@ Page Language="C#" %>
<!DOCTYPE html>
<html>
<head><title>Error</title></head>
<body>
    <h1>An error occurred</h1>
    <p>The page could not be shown. Please try again later.</p>
    <% if (Request.QueryString["type"] == "file_upload_size") { %>
    <p>The uploaded file was larger than the site accepts.</p>
    <% } %>
    <% if (!string.IsNullOrEmpty(Request.QueryString["from"])) { %>
    <p>Where: <%: Request.QueryString["from"] %></p>
    <% } %>
</body>
</html>
