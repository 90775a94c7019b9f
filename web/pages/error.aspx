<%@ Page Language="C#" %>
<!DOCTYPE html>
<html>
<head><title>Error</title></head>
<body>
    <h1>Something went wrong</h1>
    <p>The error has been recorded. <a href="/home">Back to the start</a></p>
</body>
</html>
