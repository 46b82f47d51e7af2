// Small helpers the screens' inline scripts share: JSON lookups, dropdown filling and result tables.
function query(form) {
    return new URLSearchParams(new FormData(typeof form === "string" ? document.getElementById(form) : form)).toString();
}
function getJson(url, data) {
    return fetch(url + (data ? "?" + data : ""), { credentials: "same-origin" }).then(function (r) { return r.text(); }).then(function (t) { return t ? JSON.parse(t) : null; });
}
function postForm(url, form) {
    return fetch(url, { method: "POST", body: new FormData(typeof form === "string" ? document.getElementById(form) : form), credentials: "same-origin" }).then(function (r) { return r.json(); });
}
function fill(select, rows, value, text) {
    select = typeof select === "string" ? document.getElementById(select) : select;
    select.innerHTML = '<option value="">--</option>';
    (rows || []).forEach(function (row) {
        var o = document.createElement("option");
        o.value = row[value];
        o.text = row[text];
        select.appendChild(o);
    });
}
function cell(v) {
    if (v && typeof v === "object") return Array.isArray(v) && v.length && typeof v[0] === "object" ? table(v) : JSON.stringify(v);
    return v === null || v === undefined ? "" : String(v).replace(/&/g, "&amp;").replace(/</g, "&lt;");
}
function table(rows) {
    rows = Array.isArray(rows) ? rows : [rows];
    if (!rows.length) return "<p>No rows</p>";
    var keys = Object.keys(rows[0]);
    return "<table><tr>" + keys.map(function (k) { return "<th>" + k + "</th>"; }).join("") + "</tr>" +
        rows.map(function (r) { return "<tr>" + keys.map(function (k) { return "<td>" + cell(r[k]) + "</td>"; }).join("") + "</tr>"; }).join("") + "</table>";
}
function show(target, rows) {
    document.getElementById(target).innerHTML = table(rows);
}
