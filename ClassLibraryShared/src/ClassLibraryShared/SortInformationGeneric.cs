/*
 * Holds the spike-sort geometry for one channel or group: a threshold voltage, an optional line
 * segment that flags waveforms crossing it, and a list of polygons drawn in a two-dimensional
 * feature space. A polygon is built step by step. StartSortPolygon opens it,
 * AddVertexToSortPolygon and MoveMostRecentlyAddedVertex edit the open one, and FinishSortPolygon
 * drops the trailing moving vertex and then closes the polygon, or discards it when fewer than
 * three vertices remain. Only the last entry in the list can be open, and NumValidSortPolygons
 * leaves it out. Panning and rotating start from a copy taken by SetPanningRotatingOrigin, so each
 * move is applied to that copy and is not added to earlier moves.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace ClassLibraryShared
{
    public class SortInformationGeneric
    {
        public double ThresholdVoltage = -2.5e-05;

        /// <summary>
        /// Not created here, so it stays null until assigned.
        /// </summary>
        public WaveInvalidationSegment IntersectionSegment;

        public List<Polygon> SortPolygonList = new List<Polygon>();

        /// <summary>
        /// Copy of the polygon taken by SetPanningRotatingOrigin. PanSortPolygon and RotatePolygon
        /// both work from it.
        /// </summary>
        private Polygon polyLocationBeforePanning;

        /// <summary>
        /// -1 means no polygon has been chosen for panning or rotating.
        /// </summary>
        private int whichPolygonToPanOrRotate = -1;

        public class WaveInvalidationSegment
        {
            public WaveformPoint[] EndPoints = new WaveformPoint[2];
            public WaveInvalidationSegment()
            {

                EndPoints[0] = new WaveformPoint();
                EndPoints[1] = new WaveformPoint();
            }

            /// <summary>
            /// End points are sample offsets from the threshold crossing plus a voltage in the same
            /// units as the wave values, and adding preThresholdSamples turns each offset into an
            /// array index. For example, wave {0, 10, 0} with a segment from (0,5) to (2,5) and no
            /// pre-threshold samples gives -10 then +10 at samples 0 and 1, so the signs differ and
            /// the result is true.
            /// </summary>
            public bool IntersectsWave(short[] wave, int preThresholdSamples)
            {
                int firstPointSample = EndPoints[0].SampleNum + preThresholdSamples;
                double firstPointVoltage = EndPoints[0].VoltageQuanta;

                int secondPointSample = EndPoints[1].SampleNum + preThresholdSamples;
                double secondPointVoltage = EndPoints[1].VoltageQuanta;
                //Make sure that the x-coordinate of the first sample is less than the second
                if (firstPointSample > secondPointSample)
                {
                    int tempSample = firstPointSample;
                    firstPointSample = secondPointSample;
                    secondPointSample = tempSample;

                    double tempVoltage = firstPointVoltage; firstPointVoltage = secondPointVoltage; secondPointVoltage = tempVoltage;
                }

                //If first point sample is bigger than the whole wave, return false.
                //If second point is not bigger than zero sample, return false.
                if ((firstPointSample >= wave.Length) || (secondPointSample < 0))
                {
                    return false;
                }

                //Set the bounds. A clipped end point moves along the segment, so the line keeps
                //its slope over the visible part.
                double slope = (secondPointVoltage - firstPointVoltage) / (secondPointSample - firstPointSample);
                // For example, an end point at sample -2, voltage 0, leading to sample 4, voltage
                // 6 (slope 1) is moved to sample 0, voltage 2. When both samples are equal the
                // slope is infinite or NaN, but then neither clip can run, because those cases
                // returned above.
                if (firstPointSample < 0) { firstPointVoltage -= firstPointSample * slope; firstPointSample = 0; }
                if (secondPointSample >= wave.Length) { secondPointVoltage -= (secondPointSample - (wave.Length - 1)) * slope; secondPointSample = wave.Length - 1; }

                int spikeDeltaX = secondPointSample - firstPointSample;
                double spikeDeltaY = secondPointVoltage - firstPointVoltage;

                // A vertical segment becomes a one-sample step so the loop below runs once and the
                // later multiply by spikeDeltaX is not by zero. At the last sample the step goes
                // back one sample instead.
                if (secondPointSample == firstPointSample)
                {
                    if (secondPointSample == wave.Length - 1)
                        firstPointSample--;
                    else
                        secondPointSample = firstPointSample + 1;
                    spikeDeltaX = 1;
                }
                // Each term is scaled by spikeDeltaX so the line test needs no division. A sign
                // change or zero between samples i and i+1 means the wave touched or crossed the
                // line. wave[i + 1] is in range because secondPointSample is at most wave.Length -
                // 1.
                for (int i = firstPointSample; i < secondPointSample; i++)
                {
                    //Positive result if on the same side.  
                    double spikeValQuantaNormalized = (wave[i] - firstPointVoltage) * spikeDeltaX;
                    double line1ValQuantaNormalized = (i - ((double)firstPointSample)) * spikeDeltaY;

                    double spikeValNqNormNext = ((wave[i + 1]) - firstPointVoltage) * spikeDeltaX;
                    double line1ValNqNormNext = (i + 1 - firstPointSample) * spikeDeltaY;

                    var mult1 = spikeValQuantaNormalized - line1ValQuantaNormalized;
                    var multNext = spikeValNqNormNext - line1ValNqNormNext;

                    // A product of exactly zero, where the wave touches the line, also counts as
                    // an intersection.
                    if (mult1 * multNext <= 0) return true;
                }

                return false;
            }
        }
        /// <summary>
        /// SampleNum is an offset from the threshold crossing, as IntersectsWave uses it.
        /// </summary>
        public class WaveformPoint
        {
            public int SampleNum;
            public double VoltageQuanta;

            public WaveformPoint()
            {
                SampleNum = 0;
                VoltageQuanta = 0;
            }

            public WaveformPoint(int sampleNum, double voltageQuanta)
            {
                SampleNum = sampleNum;
                VoltageQuanta = voltageQuanta;
            }
        }

        /// <summary>
        /// Holds vertices in feature space with a cached X range, used to reject points quickly,
        /// and a centroid. Only FinishPolygon and calculateXRange (through its edits) compute the
        /// centroid.
        /// </summary>
        public class Polygon
        {
            public class Vertex
            {
                public double X;
                public double Y;

                public Vertex()
                {
                    X = 0;
                    Y = 0;
                }

                public Vertex(double x, double y)
                {
                    X = x;
                    Y = y;
                }
            }

            public int NumVertexes { get { return Vertices.Count;} }

            public bool IsClosed = false;
            public List<Vertex> Vertices = new List<Vertex>();

            /// <summary>
            /// Double.MaxValue means the range has not been computed, and IsNearVertex and
            /// IsInsidePolygon then compute it.
            /// </summary>
            double minX = Double.MaxValue;
            double maxX = -Double.MaxValue;
            double centroidX;
            double centroidY;

            public Vertex LastVertex
            {
                get
                {
                    if (Vertices.Count == 0) return null;
                    return Vertices[Vertices.Count - 1];
                }
            }
            public Polygon()
            {

            }
            /// <summary>
            /// Sets the X range to the single vertex but computes no centroid.
            /// </summary>
            public Polygon(double x, double y)
            {
                Vertices.Add(new Vertex(x, y));
                minX = maxX = x;
            }

            /// <summary>
            /// Widens the X range but does not recompute the centroid.
            /// </summary>
            public void AddVertex(double x, double y)
            {
                Vertices.Add(new Vertex(x, y));
                if (x < minX)
                    minX = x;
                if (x > maxX)
                    maxX = x;
            }

            /// <summary>
            /// Moves the last vertex, the one that follows the mouse while drawing, then recomputes
            /// the range and centroid.
            /// </summary>
            public void ChangeVertex(double x, double y)
            {
                int maxIndex = Vertices.Count - 1;
                if (maxIndex < 0) return;
                Vertices[maxIndex].X = x;
                Vertices[maxIndex].Y = y;

                calculateXRange();
            }

            public void ChangeVertex(int vertexIndex, double x, double y)
            {
                if (vertexIndex >= Vertices.Count || vertexIndex < 0) return;
                Vertices[vertexIndex].X = x;
                Vertices[vertexIndex].Y = y;
                calculateXRange();
            }

            public void FinishPolygon()
            {
                if (IsClosed == false) IsClosed = true;

                calculateCentroid();
            }

            /// <summary>
            /// Each vertex becomes the start vertex plus the offset, so offsets are totals from the
            /// start. For example, start (1,2) with pan (0.5,-1) gives (1.5,1) however many calls
            /// came before. It only works when the polygon is closed and both vertex counts match.
            /// </summary>
            public void PanCoordinates(Polygon startLocation, double x, double y)
            {
                if (IsClosed == false || startLocation.NumVertexes != this.NumVertexes) return;

                for (int i = 0; i < NumVertexes; i++)
                {
                    Vertices[i].X = startLocation.Vertices[i].X + x;
                    Vertices[i].Y = startLocation.Vertices[i].Y + y;
                }

                calculateXRange();
            }

            /// <summary>
            /// Angle is in radians and turns each source vertex about the source centroid. For
            /// example, centroid (0,0), vertex (1,0) and angle π/2 give (0,1).
            /// </summary>
            public void RotateFrom(Polygon sourcePoly, double angle)
            {
                if (IsClosed == false || sourcePoly.NumVertexes != this.NumVertexes) return;

                for (int i = 0; i < NumVertexes; i++)
                {
                    // rotate units of data from XY (-1 to 1) --> Angle position on Plx XY screen
                    double x = sourcePoly.Vertices[i].X - sourcePoly.centroidX;
                    double y = sourcePoly.Vertices[i].Y - sourcePoly.centroidY;
                    Vertices[i].X = x * Math.Cos(angle) - y * Math.Sin(angle) + sourcePoly.centroidX;
                    Vertices[i].Y = y * Math.Cos(angle) + x * Math.Sin(angle) + sourcePoly.centroidY;
                }

                calculateXRange();
            }

            /// <summary>
            /// Atan2 returns -π..π. The difference between two such angles gives the rotation to
            /// pass to RotateFrom.
            /// </summary>
            public double CalculateAngleFromCentroid(double x, double y)
            {
                Double distX = x - centroidX;
                Double distY = y - centroidY;

                return Math.Atan2(distY, distX);
            }

            /// <summary>
            /// This is the mean of the vertices, not the area centroid. With no vertices both
            /// values are 0/0, which is NaN.
            /// </summary>
            private void calculateCentroid()
            {
                double totalX = 0, totalY = 0;

                foreach (var vertex in Vertices)
                {
                    totalX += vertex.X;
                    totalY += vertex.Y;
                }

                centroidX = totalX / Vertices.Count;
                centroidY = totalY / Vertices.Count;
            }

            private void calculateXRange()
            {
                minX = Double.MaxValue;
                maxX = Double.MinValue;
                foreach (Vertex v in Vertices)
                {
                    if (v.X < minX) minX = v.X;
                    if (v.X > maxX) maxX = v.X;
                }

                calculateCentroid();
            }

            /// <summary>
            /// A point within delta of a vertex is a hit. A point between delta and 1.5 × delta is
            /// a hit only on the side away from the centroid, and any hit on that outward side sets
            /// isJustOutsideVertex. The first matching vertex in list order wins. For example,
            /// centroid (0,0), vertex (1,0) and delta 0.1: the point (1.12,0) is just outside, and
            /// (0.88,0) is skipped.
            /// </summary>
            public bool IsNearVertex(double x, double y, double delta, out int vertexIndex, out bool isJustOutsideVertex)
            {
                isJustOutsideVertex=false;
                vertexIndex = -1;
                if (IsClosed == false) return false;

                if (minX == Double.MaxValue) calculateXRange();

                for (int i = 0; i < Vertices.Count; i++)
                {
                    Vertex v = Vertices[i];
                    double distX = x - v.X;
                    double distY = y - v.Y;
                    double mag = Math.Sqrt(distX * distX + distY * distY);

                    if (mag < delta * 1.5)
                    {
                        double originX = v.X - centroidX;
                        double originY = v.Y - centroidY;

                        if (originX * distX + originY * distY > 0)
                        {
                            isJustOutsideVertex = true;
                        }
                        else if (mag > delta)
                        {
                            continue;
                        }

                        vertexIndex = i;
                        return true;
                    }
                }

                return false;
            }

            /// <summary>
            /// Uses the even-odd crossing test: each edge whose X span holds x and that passes
            /// above the point flips the result. v0 is the edge's left end, so v1.X - v0.X is never
            /// negative and the cross-multiplied comparison keeps its direction without dividing.
            /// </summary>
            public bool IsInsidePolygon(double x, double y)
            {
                if (IsClosed == false || NumVertexes < 3) return false;

                if (minX == Double.MaxValue) calculateXRange();

                if (x < minX || x > maxX) return false;

                var j = Vertices[Vertices.Count - 1];
                bool result = false;
                foreach (var vertex in Vertices)
                {
                    Vertex v0, v1;
                    if (vertex.X > j.X)
                    {
                        v0 = j;
                        v1 = vertex;
                    }
                    else
                    {
                        v0 = vertex;
                        v1 = j;
                    }

                    if ((vertex.X < x) == (x <= j.X) && (y - v0.Y) * (v1.X - v0.X) < (v1.Y - v0.Y) * (x - v0.X))
                        result = !result;

                    j = vertex;
                }

                return result;
            }

            /// <summary>
            /// Copies the vertices. IsClosed is copied inside the loop, so the copy of a polygon
            /// with no vertices stays open. The range and centroid are recomputed for the copy.
            /// </summary>
            public Polygon MakeCopy()
            {
                Polygon newPoly = new Polygon();
                foreach (var v in Vertices)
                {
                    newPoly.AddVertex(v.X, v.Y);
                    newPoly.IsClosed = this.IsClosed;
                }

                newPoly.calculateXRange();

                return newPoly;
            }
        }


        /// <summary>
        /// Any polygon still open is closed as it is, with no centroid computed. Then it fails
        /// once the maximum number of finished polygons is reached.
        /// </summary>
        public bool StartSortPolygon(double sortParam1, double sortParam2, bool automaticallyStartSecondPoint)
        {
            if (SortPolygonList.Count>0)
            {
                SortPolygonList[SortPolygonList.Count - 1].IsClosed = true;
            }
            // Because the previous polygon was closed first, it counts here. With 8 finished
            // polygons the call fails, and the previous polygon stays closed anyway.
            if (NumValidSortPolygons >= SharedConstants.MAX_SPIKE_SORT_CATEGORIES) return false;
            SortPolygonList.Add(new Polygon(sortParam1, sortParam2));

            //Automatically start a new vertex at this point so that if the user moves the mouse,
            //We can change that new vertex's position instead.
            if (automaticallyStartSecondPoint)
            {
                // Both vertices start at the same point. MoveMostRecentlyAddedVertex then drags
                // the second one.
                SortPolygonList[SortPolygonList.Count-1].AddVertex(sortParam1, sortParam2);
            }
            return true;
        }
        /// <summary>
        /// Appends to the open last polygon. Nothing happens when there is no polygon or the last
        /// one is closed.
        /// </summary>
        public void AddVertexToSortPolygon(double sortParam1, double sortParam2)
        {
            int lastPolygonIndex = SortPolygonList.Count - 1;

            if (lastPolygonIndex < 0) return;
            Polygon p = SortPolygonList[lastPolygonIndex];
            if (p.IsClosed == true) return;
            p.AddVertex(sortParam1,sortParam2);
        }

        /// <summary>
        /// Moves the last vertex of the open last polygon. Ignored when none is open.
        /// </summary>
        public void MoveMostRecentlyAddedVertex(double x, double y)
        {
            int lastPolygonIndex = SortPolygonList.Count - 1;
            if (lastPolygonIndex < 0) return;

            Polygon p = SortPolygonList[lastPolygonIndex];
            if (p.IsClosed == true) return;
            p.ChangeVertex(x,y);
        }

        /// <summary>
        /// Removes only an open last polygon. Finished polygons are kept.
        /// </summary>
        public void CancelSortPolygon()
        {
            int lastPolygonIndex = SortPolygonList.Count - 1;
            if (lastPolygonIndex < 0) return;

            if (SortPolygonList[lastPolygonIndex].IsClosed == true) return;

            SortPolygonList.RemoveAt(lastPolygonIndex);
        }

        /// <summary>
        /// The last vertex is taken as the moving one and removed before the count check. For
        /// example, A, B, C plus a moving C' closes as A, B, C, while A plus a moving vertex leaves
        /// one vertex and is cancelled.
        /// </summary>
        public void FinishSortPolygon()
        {
            if (SortPolygonList.Count == 0) return;

            Polygon p = SortPolygonList[SortPolygonList.Count - 1];

            if (p.IsClosed == true) return;

            if (p.NumVertexes > 0 )
            {
                p.Vertices.RemoveAt(p.Vertices.Count - 1);
            }

            if (p.NumVertexes < 3)
            {
                //Cancel this poly.
                CancelSortPolygon();
                return;
            }

            SortPolygonList[SortPolygonList.Count - 1].FinishPolygon();
        }

        public void DeleteSortPolygon(int boxIndex)
        {
            lock (this)
            {
                // Indexes at or above NumValidSortPolygons are ignored, so this never removes an
                // open polygon being drawn.
                if (boxIndex >= NumValidSortPolygons) return;
                SortPolygonList.RemoveAt(boxIndex);
            }
        }

        public void DeleteAllSortPolygons()
        {
            SortPolygonList.Clear();
        }

        /// <summary>
        /// Replaces the list with deep copies, so later edits do not reach polyList.
        /// </summary>
        public void CopySortPolygons(List<Polygon> polyList)
        {
            SortPolygonList.Clear();

            foreach (var p in polyList)
            {
                SortPolygonList.Add(p.MakeCopy());
            }
        }

        /// <summary>
        /// Out-of-range indexes leave the earlier choice and copy unchanged.
        /// </summary>
        public void SetPanningRotatingOrigin(int sortPolyIndex)
        {
            if (sortPolyIndex < 0 || sortPolyIndex >= NumValidSortPolygons) return;
            whichPolygonToPanOrRotate = sortPolyIndex;
            polyLocationBeforePanning = SortPolygonList[sortPolyIndex].MakeCopy();
        }

        /// <summary>
        /// Does nothing until SetPanningRotatingOrigin has chosen a polygon.
        /// </summary>
        public void PanSortPolygon(double panAmountX, double panAmountY)
        {
            if (NumValidSortPolygons == 0) return;
            if (whichPolygonToPanOrRotate < 0) return;
            SortPolygonList[whichPolygonToPanOrRotate].PanCoordinates(polyLocationBeforePanning, panAmountX, panAmountY);
        }

        /// <summary>
        /// Rotates from the copy, so angle is the total turn since SetPanningRotatingOrigin, not a
        /// step.
        /// </summary>
        public void RotatePolygon(double angle)
        {
            SortPolygonList[whichPolygonToPanOrRotate].RotateFrom(polyLocationBeforePanning, angle);
        }

        /// <summary>
        /// Counts every polygon except an open last one.
        /// </summary>
        public int NumValidSortPolygons
        {
            get
            {
                int valid = SortPolygonList.Count;
                if (valid > 0 && SortPolygonList[valid - 1].IsClosed == false) valid--;
                return valid;
            }
        }

    }
}
