/// <summary>
/// Holds one live event as settable properties. Cost, ticket count and times are strings;
/// registration and auto-event status are booleans.
/// </summary>
public class LiveEventsData
{
    public LiveEventsData() { }
    public string event_name { get; set; }
    public string ticket_id { get; set; }
    public string ticket_cost { get; set; }
    public string total_tickets { get; set; }
    public string date_time { get; set; }
    public string datetime_string { get; set; }
    public bool registered { get; set; }
    public string event_category { get; set; }
    public string event_status { get; set; }
    public bool IsAutoEvent { get; set; }
}
