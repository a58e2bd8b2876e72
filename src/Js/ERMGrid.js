// Client side of ERMGrid and ActionColumn: row click and hover, the header checkbox, the page
// boxes, and the action and delete buttons. A grid's table has the grid's ClientID.

function _ERMGridReg(uniqueId, enableRowClick, enableMultiSelect, editIndex, enableRowHover) {
    var clientId = uniqueId.replace(/\$/g, '_');
    var table = document.getElementById(clientId);
    // Data rows are the grid table's own rows whose cells are td, numbered from 0.
    var n = 0;
    for (var i = 0; table && i < table.rows.length; i++) {
        var row = table.rows[i];
        if (row.cells.length == 0 || row.cells[0].tagName != 'TD')
            continue;
        _ERMGridRow(row, n, uniqueId, enableRowClick && n != editIndex, enableRowHover);
        n++;
    }

    if (enableMultiSelect) {
        var boxes = _ERMGridCheckboxes(uniqueId);
        for (var b = 0; b < boxes.length; b++) {
            if (boxes[b].name == uniqueId + '_chk-1')
                boxes[b].onclick = function () {
                    for (var c = 0; c < boxes.length; c++)
                        boxes[c].checked = this.checked;
                };
        }
    }

    for (var t = 0; t < 2; t++) {
        var text = document.getElementById(clientId + '_txt' + t);
        if (text)
            text.onkeydown = function (e) {
                e = e || window.event;
                if (e.keyCode != 13)
                    return true;
                if (e.preventDefault)
                    e.preventDefault();
                __doPostBack(uniqueId, 'MOVE$' + parseInt(this.value, 10));
                return false;
            };
    }
}

function _ERMGridRow(row, n, uniqueId, clickable, hover) {
    if (clickable)
        row.onclick = function (e) {
            e = e || window.event;
            // A click on an input, a link (GridView's own command links) or inside an action's
            // table is not a row click.
            for (var el = e.target || e.srcElement; el && el != row; el = el.parentNode) {
                if (el.tagName == 'INPUT' || el.tagName == 'A' || /(^| )GPAction( |$)/.test(el.className))
                    return;
            }
            __doPostBack(uniqueId, 'CLIC$' + n);
        };
    if (hover) {
        row.onmouseover = function () {
            if (!/(^| )gridRowHover( |$)/.test(row.className))
                row.className += ' gridRowHover';
        };
        row.onmouseout = function () {
            row.className = row.className.replace(/ ?gridRowHover/g, '');
        };
    }
}

function _ERMGridCheckboxes(uniqueId) {
    var found = [];
    var inputs = document.getElementsByTagName('input');
    var name = new RegExp('^' + uniqueId.replace(/\$/g, '\\$') + '_chk-?\\d+$');
    for (var i = 0; i < inputs.length; i++) {
        if (inputs[i].type == 'checkbox' && name.test(inputs[i].name))
            found.push(inputs[i]);
    }
    return found;
}

function _ERMGridAction(e, uniqueId, argument) {
    e = e || window.event;
    if (e.stopPropagation)
        e.stopPropagation();
    e.cancelBubble = true;
    __doPostBack(uniqueId, argument);
}

function _ERMGridDelete(uniqueId, argument, message) {
    if (confirm(message))
        __doPostBack(uniqueId, argument);
}
