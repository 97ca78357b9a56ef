// Client script of BalanceMainMenuHandler: opens in a new tab the link (data.url) that an embedded
// Balance Online page (embeddedMode=1) posts to the Parus 8 Online page.
window.addEventListener("message", function (event)
{
    if (event.data && event.data.url)
        window.open(event.data.url, "_blank");
});
