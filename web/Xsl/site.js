// The views' scripts: adding and taking out grid rows, and loading a tree node's children over XmlHttp.
function addRow(table) {
  var grid = document.getElementById('grid_' + table), blank = document.getElementById('row_' + table).content.querySelector('tr');
  grid.querySelector('tbody').appendChild(document.importNode(blank, true));
}
function removeRow(button) {
  var row = button.parentNode.parentNode;
  row.parentNode.removeChild(row);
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
