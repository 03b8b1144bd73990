<!DOCTYPE html>
<html>
<head>
<meta charset="utf-8" />
<title>Coonda</title>
{{custom_header_tags}}
<script type="text/javascript">
var page = {{content}};
function placeWidgets() {
  document.title = page.page_title;
  for (var i = 0; i < page.widgets.length; i++) {
    var w = page.widgets[i], target = document.getElementById(w.position) || document.getElementById("main");
    target.innerHTML += '<div class="widget" id="' + w.id + '"><h2>' + w.title + '</h2>' + w.content + '</div>';
  }
}
</script>
</head>
<body onload="placeWidgets();{{custom_body_load_events}}">
<form method="post" action="index.aspx"><input name="auth_login" /> <input type="password" name="auth_pass" /> <input type="submit" value="Log in" /> <a href="index.aspx?auth_logout=1">Log out</a></form>
<div id="main"></div>
<div id="side"></div>
</body>
</html>
