/*
 * Renders the auto-approved and manually approved endpoint lists as up to two MudBlazor tables,
 * building the render tree by hand instead of from Razor markup. BuildRenderTree decides which
 * tables appear. BuildEndpointTable then wires each table's items, filter, toolbar, header, rows
 * and pager to helper methods. Every helper receives the same manual flag, so it reads and writes
 * only its own group's inherited state: list, search text, filter, loading flag, and select-all
 * and batch handlers. Rows bind selection and hours straight onto the model objects, and the pager
 * counts those selections to decide whether to offer a batch button.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Routing;
using Microsoft.AspNetCore.Components.Web;
using valvoTra;
using velvevexShared.Models;
using velvevexShared.Services;
using MudBlazor;
using SSHManWeb.Shared.Models;

namespace valvoTra.Components
{
    /// <summary>
    /// Only rendering is defined here; the lists, search strings, filter predicates, loading flags
    /// and request handlers it uses are inherited.
    /// </summary>
    public class AvailableEndpointsComponent : AvailableEndpointsComponentBase
    {
        /// <summary>
        /// Icon markup handed to each search field as its start adornment.
        /// </summary>
        private const string SearchIcon = "<path d=\"M0 0h24v24H0z\" fill=\"none\"/><path d=\"M15.5 14h-.79l-.28-.27C15.41 12.59 16 11.11 16 9.5 16 5.91 13.09 3 9.5 3S3 5.91 3 9.5 5.91 16 9.5 16c1.61 0 3.09-.59 4.23-1.57l.27.28v.79l5 4.99L20.49 19l-4.99-5zm-6 0C7.01 14 5 11.99 5 9.5S7.01 5 9.5 5 14 7.01 14 9.5 11.99 14 9.5 14z\"/>";

        /// <summary>
        /// Prefixed to the "Connecting..." and "Requesting..." labels while a request is in flight.
        /// </summary>
        private const string SpinnerMarkup = "<span class='fa-left fas fa-sync-alt spinning'></span>";

        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            // A null list and an empty list are treated alike: that group's table is skipped
            // entirely, and if both are empty nothing renders.
            bool hasAuto = _autoApprvedRequests != null && _autoApprvedRequests.Any();
            bool hasManual = _manuallyApprvedRequests != null && _manuallyApprvedRequests.Any();

            if (hasAuto)
            {
                // Each table sits in its own region, so both calls can reuse sequence numbers 0 to
                // 23 without the diff confusing their frames. Headings appear only when both
                // groups are shown; with a single group the table renders bare.
                builder.OpenRegion(0);
                BuildEndpointTable(builder, false, hasManual ? "<h2>Auto Approved</h2>" : null);
                builder.CloseRegion();
            }
            if (hasManual)
            {
                builder.OpenRegion(1);
                BuildEndpointTable(builder, true, hasAuto ? "<h2>Manually Approved</h2>" : null);
                builder.CloseRegion();
            }
        }

        /// <summary>
        /// Called only while its group's table is rendering, which happens only when that list is
        /// non-empty.
        /// </summary>
        private IEnumerable<AvailableEndpointModel> GetRequests(bool manual)
        {
            return manual ? _manuallyApprvedRequests : _autoApprvedRequests;
        }

        /// <summary>
        /// The same predicate goes to MudTable to hide rows and to the pager to count selections,
        /// so both agree on what is visible.
        /// </summary>
        private Func<AvailableEndpointModel, bool> GetFilter(bool manual)
        {
            return manual
                ? new Func<AvailableEndpointModel, bool>(ManualApprovalFilterFunc)
                : new Func<AvailableEndpointModel, bool>(AutoApprovalFilterFunc);
        }

        /// <summary>
        /// The heading is raw markup and is skipped when null.
        /// </summary>
        private void BuildEndpointTable(RenderTreeBuilder builder, bool manual, string heading)
        {
            if (heading != null)
            {
                builder.AddMarkupContent(0, heading);
            }
            builder.OpenElement(1, "div");
            builder.AddAttribute(2, "class", "accordion");
            builder.OpenElement(3, "div");
            builder.AddAttribute(4, "class", "card box p-0 mb-4");
            builder.AddMarkupContent(5, "<div class=\"card-header  p-3 pl-5\" id=\"faqhead1\"><a href=\"#\" class=\"btn-header-link\" data-target=\"#faq1\" aria-expanded=\"true\" aria-controls=\"faq1\">Recent Requests</a></div>");
            builder.OpenElement(6, "div");
            builder.AddAttribute(7, "id", "faq1");
            builder.AddAttribute(8, "class", "collapse show");
            builder.AddAttribute(9, "aria-labelledby", "faqhead1");
            builder.AddAttribute(10, "data-parent", "#faq");
            builder.OpenElement(11, "div");
            builder.AddAttribute(12, "class", "card-body");

            // Each fragment lambda captures manual, so the toolbar, header, rows and pager of this
            // table all act on the same group.
            builder.OpenComponent<MudTable<AvailableEndpointModel>>(13);
            builder.AddAttribute(14, "Items", GetRequests(manual));
            builder.AddAttribute(15, "Dense", false);
            builder.AddAttribute(16, "Hover", true);
            builder.AddAttribute(17, "SortLabel", "Sort By");
            builder.AddAttribute(18, "Elevation", 0);
            builder.AddAttribute(19, "Filter", GetFilter(manual));
            builder.AddAttribute(20, "ToolBarContent", (RenderFragment)(toolbar => BuildSearchField(toolbar, manual)));
            builder.AddAttribute(21, "HeaderContent", (RenderFragment)(header => BuildHeader(header, manual)));
            // The outer lambda receives one row's model and returns the fragment that writes that
            // row's cells.
            builder.AddAttribute(22, "RowTemplate", (RenderFragment<AvailableEndpointModel>)(context => row => BuildRow(row, context, manual)));
            builder.AddAttribute(23, "PagerContent", (RenderFragment)(pager => BuildPager(pager, manual)));
            builder.CloseComponent();

            // These four closes match the divs opened for the accordion, card, collapse panel and
            // card body, in reverse order.
            builder.CloseElement();
            builder.CloseElement();
            builder.CloseElement();
            builder.CloseElement();
        }

        private void BuildSearchField(RenderTreeBuilder builder, bool manual)
        {
            builder.OpenComponent<MudTextField<string>>(0);
            builder.AddAttribute(1, "Placeholder", "Search");
            builder.AddAttribute(2, "Adornment", Adornment.Start);
            builder.AddAttribute(3, "AdornmentIcon", SearchIcon);
            builder.AddAttribute(4, "IconSize", MudBlazor.Size.Medium);
            builder.AddAttribute(5, "Class", "mt-0");
            // This is two-way binding written by hand. ValueChanged stores the text in the group's
            // own field, and because the callback targets this component, it re-renders and the
            // table re-filters.
            builder.AddAttribute(6, "Value", manual ? _manualApprovalSearch : _autoApprovalSearch);
            builder.AddAttribute(7, "ValueChanged", EventCallback.Factory.Create<string>(this, (string value) =>
            {
                if (manual)
                {
                    _manualApprovalSearch = value;
                }
                else
                {
                    _autoApprovalSearch = value;
                }
            }));
            builder.CloseComponent();
        }

        private void BuildHeader(RenderTreeBuilder builder, bool manual)
        {
            // The select-all checkbox has no bound Value. It only forwards clicks to the
            // handler for its own group.
            AddCell<MudTh>(builder, 0, null, "text-align:center;", cell =>
            {
                // The checkbox keeps its own checked state, and each click passes the new value to
                // the group's select-all handler.
                cell.OpenComponent<MudCheckBox<bool>>(0);
                cell.AddAttribute(1, "ValueChanged", EventCallback.Factory.Create<bool>(this, manual
                    ? new Action<bool>(ManualSelectAllSelected)
                    : new Action<bool>(AutoSelectAllSelected)));
                cell.AddAttribute(2, "Color", MudBlazor.Color.Primary);
                cell.CloseComponent();
            });
            // Only the Endpoint column starts sorted, in descending order; the other sortable
            // columns start with no direction.
            AddSortHeader(builder, 1, x => x.Endpoint, "Endpoint", true);
            AddSortHeader(builder, 2, x => x.LinuxPrincipal, "Linux Principal", false);
            AddSortHeader(builder, 3, x => x.PolicyName, "Policy Name", false);
            AddSortHeader(builder, 4, x => x.PolicyType, "Policy Type", false);
            // The remaining headers are plain text and cannot be sorted.
            AddCell<MudTh>(builder, 5, null, null, cell => cell.AddContent(0, "Hours Requested"));
            AddCell<MudTh>(builder, 6, null, "text-align:center;", cell => cell.AddContent(0, "Sudo"));
            AddCell<MudTh>(builder, 7, null, "width: 175px;text-align:center;", cell => cell.AddContent(0, "Connect"));
        }

        /// <summary>
        /// The region restarts numbering for the nested label. sortBy returns object so that a
        /// property of any type can act as the key.
        /// </summary>
        private static void AddSortHeader(RenderTreeBuilder builder, int sequence, Func<AvailableEndpointModel, object> sortBy, string title, bool descending)
        {
            builder.OpenRegion(sequence);
            builder.OpenComponent<MudTh>(0);
            builder.AddAttribute(1, "ChildContent", (RenderFragment)(th =>
            {
                th.OpenComponent<MudTableSortLabel<AvailableEndpointModel>>(0);
                // When not descending, InitialDirection is left at the MudBlazor default.
                if (descending)
                {
                    th.AddAttribute(1, "InitialDirection", SortDirection.Descending);
                }
                th.AddAttribute(2, "SortBy", sortBy);
                th.AddAttribute(3, "ChildContent", (RenderFragment)(label => label.AddContent(0, title)));
                th.CloseComponent();
            }));
            builder.CloseComponent();
            builder.CloseRegion();
        }

        /// <summary>
        /// The helper is generic so it builds both MudTh headers and MudTd cells. dataLabel and
        /// style are omitted when null, and their fixed sequence numbers leave a gap rather than
        /// shifting later attributes.
        /// </summary>
        private static void AddCell<TCell>(RenderTreeBuilder builder, int sequence, string dataLabel, string style, RenderFragment content) where TCell : IComponent
        {
            builder.OpenRegion(sequence);
            builder.OpenComponent<TCell>(0);
            if (dataLabel != null)
            {
                builder.AddAttribute(1, "DataLabel", dataLabel);
            }
            if (style != null)
            {
                builder.AddAttribute(2, "style", style);
            }
            builder.AddAttribute(3, "ChildContent", content);
            builder.CloseComponent();
            builder.CloseRegion();
        }

        private void BuildRow(RenderTreeBuilder builder, AvailableEndpointModel context, bool manual)
        {
            // The checkbox writes straight into context.Selected on the model in the list; the
            // pager reads that value on its next render to count selections.
            AddCell<MudTd>(builder, 0, "Selected", "text-align:center;", cell =>
            {
                cell.OpenComponent<MudCheckBox<bool>>(0);
                cell.AddAttribute(1, "Color", MudBlazor.Color.Primary);
                cell.AddAttribute(2, "Value", context.Selected);
                cell.AddAttribute(3, "ValueChanged", EventCallback.Factory.Create<bool>(this, (bool value) => context.Selected = value));
                cell.CloseComponent();
            });
            AddCell<MudTd>(builder, 1, "Endpoint", null, cell => cell.AddContent(0, context.Endpoint));
            AddCell<MudTd>(builder, 2, "Linux Principal", null, cell => cell.AddContent(0, context.LinuxPrincipal));
            AddCell<MudTd>(builder, 3, "Policy Name", null, cell => cell.AddContent(0, context.PolicyName));
            AddCell<MudTd>(builder, 4, "Policy Type", null, cell => cell.AddContent(0, context.PolicyType));
            AddCell<MudTd>(builder, 5, "Hours Requested", null, cell =>
            {
                cell.OpenElement(0, "div");
                cell.AddAttribute(1, "class", "row");
                cell.OpenElement(2, "div");
                cell.AddAttribute(3, "class", "col-sm-9 col-lg-9 col-md-9");
                cell.AddAttribute(4, "style", "margin-top: 4px;");
                // The slider spans 1 to MaxHours and writes back into HoursRequested, which the
                // label beside it echoes. For example, with MaxHours 8, dragging to 3 sets
                // HoursRequested to 3 and the label shows "3".
                cell.OpenComponent<MudSlider<int>>(5);
                cell.AddAttribute(6, "Min", 1);
                cell.AddAttribute(7, "Max", context.MaxHours);
                cell.AddAttribute(8, "Color", MudBlazor.Color.Info);
                cell.AddAttribute(9, "Value", context.HoursRequested);
                cell.AddAttribute(10, "ValueChanged", EventCallback.Factory.Create<int>(this, (int value) => context.HoursRequested = value));
                cell.CloseComponent();
                cell.CloseElement();
                cell.OpenElement(11, "div");
                cell.AddAttribute(12, "class", "col-sm-3 col-lg-3 col-md-3");
                cell.AddAttribute(13, "style", "margin-top: 6px;");
                cell.AddContent(14, context.HoursRequested.ToString());
                cell.CloseElement();
                cell.CloseElement();
            });
            AddCell<MudTd>(builder, 6, "Sudo", "text-align:center;", cell =>
            {
                // The Sudo column shows the ok image when Sudo is true and the delete image
                // otherwise.
                cell.OpenComponent<NavLink>(0);
                cell.AddAttribute(1, "ChildContent", (RenderFragment)(link =>
                    link.AddMarkupContent(0, context.Sudo ? "<img src=\"/images/ok.png\">" : "<img src=\"/images/delete.png\">")));
                cell.CloseComponent();
            });
            AddCell<MudTd>(builder, 7, "Get New Certificate", "width: 175px;text-align:center;", cell =>
            {
                // The checks run in order. Reference equality means only the model object
                // currently being requested shows the disabled spinner. Auto rows then always
                // offer Connect. Manual rows offer Connect only with an unexpired request and
                // Request Access otherwise.
                if (ReferenceEquals(requestedEndpoint, context))
                {
                    cell.AddMarkupContent(0, manual
                        ? "<button style=\"width: 125px;\" class=\"btn btn-custom disabled\" disabled>" + SpinnerMarkup + " Connecting...</button>"
                        : "<button style=\"width: 125px;\" class=\"btn btn-custom  disabled\" disabled>" + SpinnerMarkup + " Connecting...</button>");
                }
                else if (!manual)
                {
                    // Each branch uses its own region number, so a change of label between renders
                    // replaces the button instead of patching it.
                    AddRequestButton(cell, 1, context, "btn btn-custom", "Connect");
                }
                else if (HasActiveRequest(context))
                {
                    AddRequestButton(cell, 2, context, "btn btn-custom ", "Connect");
                }
                else
                {
                    AddRequestButton(cell, 3, context, "btn btn-custom", "Request Access");
                }
            });
        }

        /// <summary>
        /// A null request list yields false. Otherwise the method looks for any request whose
        /// ParentPolicyID equals the row's PolicyId and whose ExpiryTime is set and later than now
        /// in UTC. For example, a request expiring in an hour counts, while an expired one or one
        /// with no expiry does not.
        /// </summary>
        private bool HasActiveRequest(AvailableEndpointModel context)
        {
            return _ogRequests != null && _ogRequests.Any(i =>
                i.ParentPolicyID.Equals(context.PolicyId)
                && i.ExpiryTime.HasValue
                && i.ExpiryTime.Value > DateTime.UtcNow);
        }

        private void AddRequestButton(RenderTreeBuilder builder, int sequence, AvailableEndpointModel context, string cssClass, string text)
        {
            builder.OpenRegion(sequence);
            builder.OpenElement(0, "button");
            // Each button captures its own row model, so a click requests a certificate for that
            // row only.
            builder.AddAttribute(1, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, (MouseEventArgs e) => RequestCertAsync(context)));
            builder.AddAttribute(2, "style", "width: 125px;");
            builder.AddAttribute(3, "class", cssClass);
            builder.AddContent(4, text);
            builder.CloseElement();
            builder.CloseRegion();
        }

        private void BuildPager(RenderTreeBuilder builder, bool manual)
        {
            // The predicate is fetched once and reused for every row in the count below.
            var filter = GetFilter(manual);

            builder.OpenElement(0, "div");
            builder.AddAttribute(1, "class", "row");
            builder.OpenElement(2, "div");
            builder.AddAttribute(3, "class", "col-sm-6 col-lg-6 col-md-6");
            // The batch button appears only when more than one row is both selected and passing
            // the current search filter. For example, with 3 rows selected of which 2 match the
            // search, the count is 2 and the button shows; with only 1 matching, it is hidden.
            if (GetRequests(manual).Count(i => i.Selected && filter(i)) > 1)
            {
                // While the group's batch is loading, the button carries the disabled class and
                // shows the spinner label instead of its text.
                bool loading = manual ? LoadingManualBatch : LoadingAutoBatch;
                builder.OpenElement(4, "button");
                // The click dispatches to the batch handler of this table's group.
                builder.AddAttribute(5, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, (MouseEventArgs e) =>
                    manual ? RequestManualSelectedCertsAsync() : RequestAutoSelectedCertsAsync()));
                builder.AddAttribute(6, "style", manual
                    ? "width: 235px;margin-top: 9px;margin-left: 9px;"
                    : "width: 195px;margin-top: 9px;margin-left: 9px;");
                builder.AddAttribute(7, "class", loading ? "btn btn-custom float-left disabled" : " btn-custom float-left");
                if (loading)
                {
                    builder.AddMarkupContent(8, SpinnerMarkup + (manual ? " Requesting..." : " Connecting..."));
                }
                else
                {
                    // The two labels use separate sequence numbers, 8 and 9, so switching between
                    // loading and idle replaces the content.
                    builder.AddMarkupContent(9, manual ? "Request Access For Selected Endpoints" : "Connect To Selected Endpoints");
                }
                builder.CloseElement();
            }
            builder.CloseElement();
            builder.OpenElement(10, "div");
            builder.AddAttribute(11, "class", "col-sm-6 col-lg-6 col-md-6");
            // The page-size choices are 10, 50 and 100, and the pager sits in the right half of
            // the row.
            builder.OpenComponent<MudTablePager>(12);
            builder.AddAttribute(13, "PageSizeOptions", new int[] { 10, 50, 100 });
            builder.CloseComponent();
            builder.CloseElement();
            builder.CloseElement();
        }
    }
}
