// The views' scripts: adding a grid row, and loading a tree node's children over XmlHttp.
function addRow(id) {
  var grid = document.getElementById(id), last = grid.rows[grid.rows.length - 1], row = last.cloneNode(true);
  var fields = row.querySelectorAll('input[type=text], select');
  for (var i = 0; i < fields.length; i++) fields[i].value = '';
  last.parentNode.appendChild(row);
}
function loadXml(url, done) {
  var request = new XMLHttpRequest();
  request.open('GET', url);
  request.onload = function () { done(request.responseXML.documentElement.children); };
  request.send();
}
function expand(link, source, id, render) {
  var box = link.parentNode.querySelector('ul');
  if (box) { box.parentNode.removeChild(box); return; }
  box = document.createElement('ul');
  link.parentNode.appendChild(box);
  loadXml('WebXmlPage.aspx?Source=' + source + '&ID=' + id, function (rows) {
    for (var i = 0; i < rows.length; i++) {
      var item = document.createElement('li'), values = {};
      for (var j = 0; j < rows[i].children.length; j++) values[rows[i].children[j].nodeName] = rows[i].children[j].textContent;
      item.innerHTML = render(values);
      box.appendChild(item);
    }
  });
}
