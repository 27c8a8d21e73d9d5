/*
 * Holds one schedule resource's id, display name and packed integer color.
 */
namespace FENROBEX.Client.Schedule.ViewModels
{
    public class ModelResource
    {
        public int Id { get; set; }
        public string Name { get; set; }
        public int Color { get; set; }
    }
}
