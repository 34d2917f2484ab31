/*
 * Renders the active-requests page in C# rather than markup. It draws a top bar with the user name
 * component and an alerts component, then either a login component when no app token is held or
 * the requests area. The requests area shows one of four states, chosen from inherited fields: a
 * progress bar, an error with a retry button, an empty-state box, or a MudTable. The table's
 * toolbar, headers, rows and pager are each built by a separate helper. Login and account-change
 * callbacks both go to the inherited GotTokenAsync.
 */
using BlazorApplicationInsights;
using valvoTra.Components;
using valvoTra.Managers;
using valvoTra.Services;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Routing;
using Microsoft.AspNetCore.Components.Web;
using MudBlazor;
using Newtonsoft.Json.Linq;
using SSHManWeb.Shared.Models;
using System.Text.Json;

namespace valvoTra.Pages
{
    /// <summary>
    /// Handles viewing active requests and creating new credentials.
    /// </summary>
    [Route("/activereqs")]
    public class ActiveRequests : ActiveRequestsBase
    {
        /// <summary>
        /// SVG path markup passed unchanged as the search field's AdornmentIcon.
        /// </summary>
        private const string SearchIcon = "<path d=\"M0 0h24v24H0z\" fill=\"none\"/><path d=\"M15.5 14h-.79l-.28-.27C15.41 12.59 16 11.11 16 9.5 16 5.91 13.09 3 9.5 3S3 5.91 3 9.5 5.91 16 9.5 16c1.61 0 3.09-.59 4.23-1.57l.27.28v.79l5 4.99L20.49 19l-4.99-5zm-6 0C7.01 14 5 11.99 5 9.5S7.01 5 9.5 5 14 7.01 14 9.5 11.99 14 9.5 14z\"/>";

        /// <summary>
        /// Sequence numbers are fixed literals at each call site so that Blazor's diff can match
        /// frames between renders. They must not be computed or reused for a different element
        /// within the same region.
        /// </summary>
        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            builder.OpenElement(0, "div");
            builder.AddAttribute(1, "class", "top-row px-4");
            builder.OpenComponent<UsernameComponent>(2);
            builder.AddAttribute(3, "UserName", _authManager.UserName);
            builder.AddAttribute(4, "ChangedAccount", EventCallback.Factory.Create<bool>(this, GotTokenAsync));
            builder.AddAttribute(5, "LogoutComplete", EventCallback.Factory.Create<bool>(this, LogoutSuccess));
            builder.CloseComponent();
            builder.CloseElement();

            builder.OpenComponent<AlertsComponent>(6);
            builder.CloseComponent();

            builder.OpenElement(7, "div");
            builder.AddAttribute(8, "class", "content px-4");
            // A null app token is the only test for showing the login component instead of the
            // requests content.
            if (_authManager.AppToken == null)
            {
                builder.OpenComponent<LoginComponent>(9);
                builder.AddAttribute(10, "LoginComplete", EventCallback.Factory.Create<bool>(this, GotTokenAsync));
                builder.CloseComponent();
            }
            else
            {
                builder.AddMarkupContent(11, "<h1>Active Requests</h1>");
                // The order of these checks matters. A null list with no error text means loading,
                // and a null list with error text means failure. Count is read only after null has
                // been ruled out.
                if (_activeRequests == null && string.IsNullOrWhiteSpace(_errorActiveReq))
                {
                    builder.OpenComponent<MudProgressLinear>(12);
                    builder.AddAttribute(13, "Color", Color.Primary);
                    builder.AddAttribute(14, "Indeterminate", true);
                    builder.AddAttribute(15, "Class", "my-7");
                    builder.CloseComponent();
                }
                else if (_activeRequests == null)
                {
                    builder.AddMarkupContent(16, "<h3>Error contacting server please try again</h3>");
                    builder.OpenElement(17, "button");
                    builder.AddAttribute(18, "class", "btn btn-primary");
                    // Retry calls the inherited GetActiveRequestsAsync. Because the callback's
                    // receiver is this component, it re-renders when the handler completes.
                    builder.AddAttribute(19, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, GetActiveRequestsAsync));
                    builder.AddContent(20, "Retry");
                    builder.CloseElement();
                }
                else if (_activeRequests.Count == 0)
                {
                    builder.AddMarkupContent(21, "<div class=\"box p-3 mb-4\"><div class=\"review-search d-flex\">No Active Requests found <div class=\"ml-auto\"><i class=\"fas fa-chevron-down\"></i></div></div></div>");
                }
                else
                {
                    // The region gives BuildRequestsTable its own sequence space, so its numbers
                    // can restart at 0 without colliding with the ones above.
                    builder.OpenRegion(22);
                    BuildRequestsTable(builder);
                    builder.CloseRegion();
                }
            }
            builder.CloseElement();
        }

        private void BuildRequestsTable(RenderTreeBuilder builder)
        {
            builder.OpenElement(0, "div");
            builder.AddAttribute(1, "class", "accordion");
            builder.OpenElement(2, "div");
            builder.AddAttribute(3, "class", "card box p-0 mb-4");
            builder.AddMarkupContent(4, "<div class=\"card-header  p-3 pl-5\" id=\"faqhead1\"><a href=\"#\" class=\"btn-header-link\" data-target=\"#faq1\" aria-expanded=\"true\" aria-controls=\"faq1\">Recent Requests</a></div>");
            builder.OpenElement(5, "div");
            builder.AddAttribute(6, "id", "faq1");
            builder.AddAttribute(7, "class", "collapse show");
            builder.AddAttribute(8, "aria-labelledby", "faqhead1");
            builder.AddAttribute(9, "data-parent", "#faq");
            builder.OpenElement(10, "div");
            builder.AddAttribute(11, "class", "card-body");

            // The table is bound directly to the inherited _activeRequests list. It calls
            // ActiveReqFilterFunc on each item to decide which rows to show.
            builder.OpenComponent<MudTable<DBAccessRequestModel>>(12);
            builder.AddAttribute(13, "Items", _activeRequests);
            builder.AddAttribute(14, "Dense", false);
            builder.AddAttribute(15, "Hover", true);
            builder.AddAttribute(16, "SortLabel", "Sort By");
            builder.AddAttribute(17, "Elevation", 0);
            builder.AddAttribute(18, "Filter", new Func<DBAccessRequestModel, bool>(ActiveReqFilterFunc));
            builder.AddAttribute(19, "ToolBarContent", (RenderFragment)BuildSearchBox);
            builder.AddAttribute(20, "HeaderContent", (RenderFragment)BuildHeaders);
            // For each item, the table invokes this fragment, which renders that item's cells
            // through BuildRow.
            builder.AddAttribute(21, "RowTemplate", (RenderFragment<DBAccessRequestModel>)(request => rowBuilder => BuildRow(rowBuilder, request)));
            builder.AddAttribute(22, "PagerContent", (RenderFragment)BuildPager);
            builder.CloseComponent();

            builder.CloseElement();
            builder.CloseElement();
            builder.CloseElement();
            builder.CloseElement();
        }

        private void BuildSearchBox(RenderTreeBuilder builder)
        {
            builder.OpenComponent<MudTextField<string>>(0);
            builder.AddAttribute(1, "Placeholder", "Search");
            builder.AddAttribute(2, "Adornment", Adornment.Start);
            builder.AddAttribute(3, "AdornmentIcon", SearchIcon);
            builder.AddAttribute(4, "IconSize", Size.Medium);
            builder.AddAttribute(5, "Class", "mt-0");
            builder.AddAttribute(6, "Value", _activeReqSearch);
            // Typing stores the text in _activeReqSearch. Because the receiver is this component,
            // the page then re-renders and the table evaluates its filter again with the new
            // value.
            builder.AddAttribute(7, "ValueChanged", EventCallback.Factory.Create<string>(this, (string value) => { _activeReqSearch = value; }));
            builder.CloseComponent();
        }

        private void BuildHeaders(RenderTreeBuilder builder)
        {
            // Only the request date header sets an initial direction, so the table first appears
            // sorted descending by RequestDate.
            AddSortHeader(builder, 0, x => x.RequestDate,
                label => label.AddMarkupContent(0, "<img style=\"margin-right: 5px; margin-top: -4px;\" src=\"/images/calender.png\"> Request Date"),
                SortDirection.Descending);
            AddSortHeader(builder, 1, x => x.LinuxPrincipal, label => label.AddContent(0, "Linux Principal"));
            AddSortHeader(builder, 2, x => x.EndpointsRequested, label => label.AddContent(0, "Endpoints Requested"));
            AddSortHeader(builder, 3, x => x.PolicyName, label => label.AddContent(0, "Policy Name"));
            AddSortHeader(builder, 4, x => x.PolicyType, label => label.AddContent(0, "Policy Type"));
            AddHeader(builder, 5, "Hours Remaining", "text-align:center;");
            AddHeader(builder, 6, "Sudo", "text-align:center;");
            AddSortHeader(builder, 7, x => x.ExpiryTime, label => label.AddContent(0, "Expiry Time (UTC)"));
            AddHeader(builder, 8, "Connect", "width: 175px;text-align:center;");
        }

        /// <summary>
        /// Builds a sortable header cell. It wraps a MudTableSortLabel whose SortBy selector picks
        /// the column value, and it sits in its own region so nested sequences start at 0.
        /// </summary>
        private static void AddSortHeader(RenderTreeBuilder builder, int sequence, Func<DBAccessRequestModel, object> sortBy, RenderFragment label, SortDirection? initialDirection = null)
        {
            builder.OpenRegion(sequence);
            builder.OpenComponent<MudTh>(0);
            builder.AddAttribute(1, "ChildContent", (RenderFragment)(headerBuilder =>
            {
                headerBuilder.OpenComponent<MudTableSortLabel<DBAccessRequestModel>>(0);
                // When no direction is given, the attribute is left out and sequence 1 is simply
                // skipped.
                if (initialDirection.HasValue)
                {
                    headerBuilder.AddAttribute(1, "InitialDirection", initialDirection.Value);
                }
                headerBuilder.AddAttribute(2, "SortBy", sortBy);
                headerBuilder.AddAttribute(3, "ChildContent", label);
                headerBuilder.CloseComponent();
            }));
            builder.CloseComponent();
            builder.CloseRegion();
        }

        /// <summary>
        /// Builds a header without sorting, showing plain text with an inline style.
        /// </summary>
        private static void AddHeader(RenderTreeBuilder builder, int sequence, string title, string style)
        {
            builder.OpenRegion(sequence);
            builder.OpenComponent<MudTh>(0);
            builder.AddAttribute(1, "style", style);
            builder.AddAttribute(2, "ChildContent", (RenderFragment)(headerBuilder => headerBuilder.AddContent(0, title)));
            builder.CloseComponent();
            builder.CloseRegion();
        }

        /// <summary>
        /// Emits nine cells in the same order as BuildHeaders. Each cell's DataLabel repeats its
        /// header's text.
        /// </summary>
        private void BuildRow(RenderTreeBuilder builder, DBAccessRequestModel request)
        {
            AddCell(builder, 0, "Request Date", null, cell => cell.AddContent(0, request.RequestDate));
            AddCell(builder, 1, "Linux Principal", null, cell => cell.AddContent(0, request.LinuxPrincipal));
            AddCell(builder, 2, "Endpoints Requested", null, cell => cell.AddContent(0, request.EndpointsRequested));
            AddCell(builder, 3, "Policy Name", null, cell => cell.AddContent(0, request.PolicyName));
            AddCell(builder, 4, "Policy Type", null, cell => cell.AddContent(0, request.PolicyType));
            AddCell(builder, 5, "Hours Remaining", "text-align:center;", cell =>
            {
                // When ExpiryTime is null, the hours cell is left empty.
                if (request.ExpiryTime.HasValue)
                {
                    // Remaining time is shown as total hours and minutes, so 26 hours shows as
                    // 26:00. A request that has already expired shows a minus sign.
                    TimeSpan remaining = request.ExpiryTime.Value.Subtract(DateTime.UtcNow);
                    // With 1 hour 30 minutes already past expiry, the whole hours part is 1 from
                    // Duration and the mm minutes are 30, giving "-01:30".
                    cell.AddContent(0, $"{(remaining < TimeSpan.Zero ? "-" : "")}{(int)remaining.Duration().TotalHours:00}:{remaining:mm}");
                }
            });
            AddCell(builder, 6, "Sudo", "text-align:center;", cell =>
            {
                if (request.Sudo)
                {
                    // The two branches use different sequence numbers, 0 and 2, so the diff treats
                    // the ok and delete images as different frames rather than patching one into
                    // the other.
                    cell.OpenComponent<NavLink>(0);
                    cell.AddAttribute(1, "ChildContent", (RenderFragment)(link => link.AddMarkupContent(0, "<img src=\"/images/ok.png\">")));
                    cell.CloseComponent();
                }
                else
                {
                    cell.OpenComponent<NavLink>(2);
                    cell.AddAttribute(3, "ChildContent", (RenderFragment)(link => link.AddMarkupContent(0, "<img src=\"/images/delete.png\">")));
                    cell.CloseComponent();
                }
            });
            AddCell(builder, 7, "Expiry Time (UTC)", null, cell => cell.AddContent(0, request.ExpiryTime));
            AddCell(builder, 8, "Connect", "width: 175px;text-align:center;", cell =>
            {
                // Rows without an ExpiryTime show a disabled Pending Approval button, and rows
                // with one can connect.
                if (request.ExpiryTime.HasValue)
                {
                    // This is an identity comparison. Only the exact row object held in
                    // _requestingAccess shows the spinner, and an equal-valued copy would still
                    // show Connect.
                    if (ReferenceEquals(_requestingAccess, request))
                    {
                        cell.AddMarkupContent(0, "<button style=\"width: 125px;\" class=\"btn btn-custom  disabled\" disabled><span class='fa-left fas fa-sync-alt spinning'></span> Connecting...</button>");
                    }
                    else
                    {
                        cell.OpenElement(1, "button");
                        // The lambda captures this row's request, so each button passes its own
                        // row to RequestCert.
                        cell.AddAttribute(2, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, () => RequestCert(request)));
                        cell.AddAttribute(3, "style", "width: 125px;");
                        cell.AddAttribute(4, "class", " btn-custom ");
                        cell.AddContent(5, "Connect");
                        cell.CloseElement();
                    }
                }
                else
                {
                    cell.AddMarkupContent(6, "<button style=\"width: 125px; background-color: #86bde3\" class=\"btn-custom\" disabled>Pending Approval</button>");
                }
            });
        }

        /// <summary>
        /// Builds one MudTd in its own region. The style attribute is added only when a non-null
        /// style is passed.
        /// </summary>
        private static void AddCell(RenderTreeBuilder builder, int sequence, string dataLabel, string style, RenderFragment content)
        {
            builder.OpenRegion(sequence);
            builder.OpenComponent<MudTd>(0);
            builder.AddAttribute(1, "DataLabel", dataLabel);
            if (style != null)
            {
                builder.AddAttribute(2, "style", style);
            }
            builder.AddAttribute(3, "ChildContent", content);
            builder.CloseComponent();
            builder.CloseRegion();
        }

        /// <summary>
        /// Lets the user choose between 10, 50 and 100 rows per page.
        /// </summary>
        private void BuildPager(RenderTreeBuilder builder)
        {
            builder.OpenComponent<MudTablePager>(0);
            builder.AddAttribute(1, "PageSizeOptions", new int[] { 10, 50, 100 });
            builder.CloseComponent();
        }
    }
}
