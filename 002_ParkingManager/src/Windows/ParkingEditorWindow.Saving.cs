using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.Http;
using System.Net.Http.Json;
using System.Text.Json;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Ink;
using System.Windows.Media.Imaging;
using Microsoft.Win32;
using ParkingManager.Models;
using ParkingManagement.Shared.Requests.Spots;
using ParkingManager.Services;

namespace ParkingManager.Windows
{
    public partial class ParkingEditorWindow : Window
    {
        private async Task SaveCurrentFloorShapesAsync()
        {
            if (_apiService == null) return;

            var floor = _floors.FirstOrDefault(f => f.FloorNumber == _currentFloor);
            // The shapes can only be saved once the floor has an ApiId, so a floor created in this
            // session is skipped until SaveAllChangesAsync has created it.
            if (floor?.ApiId is not Guid floorApiId) return;

            var canvasShapes = _shapeMap.Values.Where(s => s.Floor == floor.FloorNumber && IsCanvasShape(s) && !ShapeBelongsToAnySpot(s)).ToList();
            var dbShapes = floor.Shapes.Where(s => IsCanvasShape(s) && !ShapeBelongsToAnySpot(s)).ToList();
            // Canvas shapes of this floor come before the floor's stored shapes; a shape held in
            // both lists is kept once. The merged list replaces floor.Shapes, so repeated saves
            // keep whatever the stored list already holds.
            var merged = canvasShapes.Concat(dbShapes).Distinct().ToList();
            floor.Shapes = merged;
            var json = System.Text.Json.JsonSerializer.Serialize(merged);
            try { await _apiService.SaveFloorShapesAsync(floorApiId, json); } catch { }
        }

        // Any shape with a type is kept with its floor, except a saved-bay mark that stands for one
        // of the spots: that one goes with its spot.
        private static bool IsCanvasShape(CanvasShape shape) => !string.IsNullOrEmpty(shape.ShapeType);

        private bool ShapeBelongsToAnySpot(CanvasShape shape) =>
            shape.ShapeType == lr.sr.DF() && GetAllSpots().Any(s => s.SpotId == shape.Content);

        private async Task SaveSpotAsync(ParkingSpot spot)
        {
            if (_apiService == null || !spot.ApiId.HasValue) return;

            try
            {
                await _apiService.UpdateSpotAsync(spot.ApiId.Value, new UpdateSpotRequest
                {
                    SpotLabel = spot.SpotId,
                    Type = spot.Type,
                    CanvasX = spot.CanvasX,
                    CanvasY = spot.CanvasY,
                    Width = spot.Width,
                    Height = spot.Height,
                    Rotation = spot.Rotation,
                    IsEvCharging = spot.IsEvCharging,
                    Notes = spot.Notes
                });
            }
            catch { }
        }

        /// <summary>
        /// Steps run in a fixed order: deletions, new floors, new spots, relabelling, shapes. Spots
        /// need their floor's ApiId, and relabelling needs every spot's ApiId. Returns how many
        /// spots still have no ApiId or a label the server did not take, which is 0 when there is
        /// no client.
        /// </summary>
        private async Task<int> SaveAllChangesAsync()
        {
            if (_apiService == null) return 0;

            _pendingLog.Clear();
            TxtStatusBar.Text = lr.sr.jC();
            // Spot deletions come before floor deletions. Only a delete the server took leaves
            // the list, so one that fails is tried again on the next save.
            foreach (var id in _deletedSpotIds.ToList())
            {
                try { if (await _apiService.DeleteSpotAsync(id)) _deletedSpotIds.Remove(id); } catch { }
            }

            TxtStatusBar.Text = lr.sr.jc();
            foreach (var id in _deletedFloorApiIds.ToList())
            {
                try { if (await _apiService.DeleteFloorAsync(id)) _deletedFloorApiIds.Remove(id); } catch { }
            }

            TxtStatusBar.Text = lr.sr.jD();
            // ToList takes a snapshot because ApiId is assigned while the loop runs.
            foreach (var floor in _floors.Where(f => f.ApiId == null).ToList())
            {
                try
                {
                    var name = floor.CustomName ?? (floor.FloorNumber != 0 ? $"{lr.sr.ci()}{floor.FloorNumber}" : lr.sr.dD());
                    var (id, err) = await _apiService.CreateFloorAsync(floor.FloorNumber, name);
                    if (id != null)
                        floor.ApiId = id;
                    else
                    {
                        // If the create call returns no id, the floor may already exist on the
                        // server. Its id is taken from a floor with the same number, and an error
                        // is recorded only when no such floor exists.
                        var floors = await _apiService.GetAllFloorsAsync();
                        var match = floors?.FirstOrDefault(f => f.FloorNumber == floor.FloorNumber);
                        if (match?.ApiId != null)
                            floor.ApiId = match.ApiId;
                        else
                        {
                            _pendingLog.Add(lr.sr.cx() + name + lr.sr.jd() + err);
                        }
                    }
                }
                catch (Exception ex)
                {
                    _pendingLog.Add($"{lr.sr.ci()}{floor.FloorNumber}{lr.sr.Q()}{ex.Message}");
                }
            }

            TxtStatusBar.Text = lr.sr.jE();
            // _floors that still have no ApiId after the step above are skipped, and their spots
            // stay in the returned count.
            foreach (var floor in _floors.Where(f => f.ApiId != null))
            {
                foreach (var spot in floor.Spots.Where(s => s.ApiId == null).ToList())
                {
                    try
                    {
                        var (apiId, err) = await _apiService.CreateSpotAsync(
                            floor.ApiId!.Value, spot.SpotId, spot.Type,
                            spot.CanvasX, spot.CanvasY, spot.Width, spot.Height,
                            spot.Rotation, spot.IsEvCharging);
                        if (apiId != null)
                        {
                            spot.ApiId = apiId;
                            _apiSpotIds[spot.ApiId.Value] = spot.SpotId;
                        }
                        else
                            _pendingLog.Add($"{lr.sr.je()}{spot.SpotId}{lr.sr.jd()}{err}");
                    }
                    catch (Exception ex)
                    {
                        _pendingLog.Add($"{lr.sr.je()}{spot.SpotId}{lr.sr.jd()}{ex.Message}");
                    }
                }
            }

            TxtStatusBar.Text = lr.sr.jF();
            var allSpots = _floors.SelectMany(f => f.Spots).Where(s => s.ApiId != null).ToList();
            if (allSpots.Count > 0)
            {
                foreach (var spot in allSpots)
                {
                    // Labels are moved in two passes so that two saved spots can swap or reuse
                    // each other's labels. This first pass gives every saved spot a temporary
                    // label built from its ApiId. The next pass then never asks for a label
                    // another spot is still holding.
                    string shortCode = $"{lr.sr.jf()}{spot.ApiId?.ToString(lr.sr.cQ())}".Substring(0, 16);
                    try { if (await _apiService.UpdateSpotAsync(spot.ApiId!.Value, ToUpdateRequest(spot, shortCode))) _apiSpotIds[spot.ApiId.Value] = shortCode; } catch { }
                }
                // Second pass: each spot gets its real label. _apiSpotIds records the label the
                // server took, so a spot left with its temporary label counts as not saved.
                foreach (var spot in allSpots)
                {
                    try { if (await _apiService.UpdateSpotAsync(spot.ApiId!.Value, ToUpdateRequest(spot, spot.SpotId))) _apiSpotIds[spot.ApiId.Value] = spot.SpotId; } catch { }
                }
            }

            TxtStatusBar.Text = lr.sr.jG();
            // Shapes are uploaded after the spots so that shapes belonging to spots are filtered
            // out using the current spot set.
            foreach (var floor in _floors.Where(f => f.ApiId != null))
            {
                var canvasShapes = _shapeMap.Values.Where(s => s.Floor == floor.FloorNumber && IsCanvasShape(s) && !ShapeBelongsToAnySpot(s)).ToList();
                var dbShapes = floor.Shapes.Where(s => IsCanvasShape(s) && !ShapeBelongsToAnySpot(s)).ToList();
                floor.Shapes = canvasShapes.Concat(dbShapes).Distinct().ToList();
                var json = System.Text.Json.JsonSerializer.Serialize(floor.Shapes);
                try { await _apiService.SaveFloorShapesAsync(floor.ApiId.Value, json); } catch { }
            }

            // The subscribers get a copy of the floor list, not the live collection.
            FloorsChanged?.Invoke(new List<ParkingFloor>(_floors));
            SpotsChanged?.Invoke(GetAllSpots());
            return _floors.SelectMany(f => f.Spots).Count(s => s.ApiId == null || HasRenamedSpotId(s));
        }

    }
}
