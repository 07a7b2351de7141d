/// <summary>
/// Holds one event entry as string properties: name, category, time, ticket id, cost, ticket count
/// and status.
/// </summary>
public class MyEventsData
{
    public MyEventsData() { }

    public string event_name { get; set; }
    public string event_category { set; get; }
    public string date_time { get; set; }
    public string ticket_id { get; set; }
    public string ticket_cost { get; set; }
    public string total_ticket { get; set; }
    public string event_status { get; set; }
}
