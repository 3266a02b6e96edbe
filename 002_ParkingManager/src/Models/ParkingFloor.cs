using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;

namespace ParkingManager.Models
{
    public class ParkingFloor
    {
        /// <summary>
        /// Identity of this floor on the server side; null until one has been assigned.
        /// </summary>
        public Guid? ApiId { get; set; }
        public int FloorNumber { get; set; }
        public string? CustomName { get; set; }

        /// <summary>
        /// CustomName wins whenever it is non-null, even if empty; otherwise floor 0 is "Prizemlje"
        /// and floor 3 gives "Sprat 3".
        /// </summary>
        public string Name => CustomName ?? (FloorNumber == 0 ? "Prizemlje" : $"Sprat {FloorNumber}");
        public ObservableCollection<ParkingSpot> Spots { get; set; } = new();
        public List<CanvasShape> Shapes { get; set; } = new();   

        /// <summary>Told the new spot's code when a spot is added to this floor from the map.</summary>
        [System.Text.Json.Serialization.JsonIgnore]
        public Action<string>? OnLayoutChanged { get; set; }
    }
}
