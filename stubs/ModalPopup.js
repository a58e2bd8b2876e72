// Stand-in for a toolkit's modal popup extender, which no registry here serves. It is a Microsoft
// Ajax client behavior on the popup container, found with $find(behaviorId); show() and hide()
// only show and hide that container (no backdrop, no positioning).
Type.registerNamespace('Stubs');

Stubs.ModalPopup = function (element) {
    Stubs.ModalPopup.initializeBase(this, [element]);
};
Stubs.ModalPopup.prototype = {
    show: function () { this.get_element().style.display = 'block'; },
    hide: function () { this.get_element().style.display = 'none'; }
};
Stubs.ModalPopup.registerClass('Stubs.ModalPopup', Sys.UI.Behavior);
