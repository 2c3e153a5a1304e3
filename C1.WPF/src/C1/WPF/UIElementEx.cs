using System;
using System.Collections.Generic;
using System.Linq;

using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Media;
using System.Windows.Ink;
using System.Windows.Input;

namespace C1.WPF
{
	internal static class UIElementEx 
	{
		#region C1GetTransform
		/// <summary>
		/// Builds a transform from element's coordinates into visual's coordinates and crosses
		/// popup boundaries on the way. A null visual means the topmost UIElement above element;
		/// that walk does not hop out of a popup. Any exception yields identity.
		/// </summary>
		public static GeneralTransform C1TransformToVisual(UIElement element, UIElement visual)
		{
			try
			{
				if (visual == null)
				{
					visual = UIElementEx.GetParents(element, true, false)
							 .Where(e => e is UIElement)
							 .LastOrDefault() as UIElement;
				}
				if (visual == null)
				{
					return (new MatrixTransform() { Matrix = Matrix.Identity });
				}

				// Obtain the transform chains up to the root for each object.
				IList<Visual> parentChain1;
				IList<Transform> nonstandardTransforms1;

				bool isTransformSourceInTargetList = GetTransformChain(element,
																	   new UIElement[] { visual },
								 														out parentChain1,
								 														out nonstandardTransforms1);

				IList<Visual> parentChain2 = null;
				IList<Transform> nonstandardTransforms2 = null;

				int index;
				if (isTransformSourceInTargetList)
				{
					index = parentChain1.Count;
				}
				else
				{
					// If visual never meets element's chain, there is no common ancestor, and
					// identity is returned.
					if (!GetTransformChain(visual, parentChain1,
										   out parentChain2, out nonstandardTransforms2))
					{
						return Transform.Identity;
					}

					// The second chain ends at the first visual it shares with the first chain.
					// Index runs up to and including that shared ancestor: for chain1 [E, P, R]
					// with the shared visual P at 1, index is 2.
					index = parentChain1.IndexOf(parentChain2[parentChain2.Count - 1]) + 1;
				}

				TransformGroup transformGroup = new TransformGroup();

				ProcessTransformChain(transformGroup, parentChain1, nonstandardTransforms1, index);

				if (!isTransformSourceInTargetList)
				{
					TransformCollection transformChildren = transformGroup.Children;
					int localTransformCount = transformChildren.Count;

					// The entries added here lead from visual up to the shared ancestor.
					// localTransformCount marks where they start, so that only they are replaced
					// by their inverses.
					ProcessTransformChain(transformGroup, parentChain2, nonstandardTransforms2, parentChain2.Count);

					// Negative transforms
					for (int i = localTransformCount, j = transformChildren.Count - 1; i <= j; i++, j--)
					{
						Transform t = transformChildren[i].Inverse as Transform;
						transformChildren[i] = transformChildren[j].Inverse as Transform;
						transformChildren[j] = t;
					}
				}

				// If the transform group has a single item, use that item itself as the transform.
				if (transformGroup.Children.Count == 1)
					return transformGroup.Children[0];

				return transformGroup;
			}
			catch
			{
				return (new MatrixTransform() { Matrix = Matrix.Identity });
			}
		}

		/// <summary>
		/// A popup's child is followed to its Popup rather than to its visual parent. This makes
		/// popup content count as a descendant of the element that hosts the Popup. An element
		/// counts as its own ancestor, and null gives false.
		/// </summary>
		internal static bool IsAncestorOfPopupAware(this UIElement ancestor, DependencyObject descendant)
		{
			while (true)
			{
				if (descendant == null)
					return false;

				if (ancestor == descendant)
					return true;

				var e = descendant as FrameworkElement;
				if (e != null && e.Parent is Popup)
					descendant = e.Parent;
				else
					descendant = VisualTreeHelper.GetParent(descendant);
			}
		}

		// Returns a list of transforms from transformSource along the parentChain up to (and including) one of the transformTargets.
		// Also produces a list of non-standard transforms encountered along the way.  
		private static bool GetTransformChain( Visual transformSource, IList<Visual> transformTargets,
												out IList<Visual> parentChain, out IList<Transform> nonStandardTransforms)
		{
			parentChain = new List<Visual>();
			// parentChain and nonStandardTransforms stay parallel: entry i of both describes the
			// same visual. A null entry means no boundary; a non-null entry marks a popup boundary
			// to insert.
			nonStandardTransforms = new List<Transform>();

			parentChain.Add(transformSource);

			// Stop immediately once we encounter one of the visuals in our transform target list
			if (transformTargets.IndexOf(transformSource) >= 0)
			{
				// And we don't have any non-standard transform to take into account.
				nonStandardTransforms.Add(Transform.Identity);
				return true;
			}

			nonStandardTransforms.Add(null);

			Visual parent = transformSource;
			Visual nextChild;
			for (Visual child = VisualTreeHelper.GetParent(parent) as Visual; child != null; child = nextChild)
			{
				Transform nonStandardTransform = null;
				nextChild = null;

				// Content hosted in a popup breaks the chain unless we correct for the popup offset.
				Popup childPopup = child as Popup;
				Popup parentPopup = parent as Popup;
				if (parentPopup != null)
				{
					// Zero offsets reuse Transform.Identity instead of allocating a translation.
					nonStandardTransform = (parentPopup.HorizontalOffset == 0 && parentPopup.VerticalOffset == 0) ?
						Transform.Identity :
						new TranslateTransform(parentPopup.HorizontalOffset, parentPopup.VerticalOffset);
				}
				else
				if (childPopup != null)
				{
					// We don't have a transform, but need to make sure we jump to the popup's placement target.
					nonStandardTransform = Transform.Identity;
					// If PlacementTarget is null, the next line falls back to the popup's visual
					// parent.
					nextChild = childPopup.PlacementTarget;
				}

				if (nextChild == null)
					nextChild = VisualTreeHelper.GetParent(child) as Visual;

				// A visual tree that ends under a popup's child continues at the logical Popup.
				if (nextChild == null && childPopup == null)
				{
					var p = (child as FrameworkElement)?.Parent as Popup;
					if (p != null)
						nextChild = p;
				}

				parentChain.Add(child);
				nonStandardTransforms.Add(nonStandardTransform);

				// If we've reached one of the transform targets, we're done.
				if (transformTargets.IndexOf(child) >= 0)
				{
					return true;
				}

				parent = child;
			}

			return false;
		}

		/// <summary>
		/// Uses entries 0 to chainLength-1. a marks the start of the current segment and b the
		/// previous visual. At each boundary, the segment a→b is added, followed by the boundary
		/// transform. With chainLength 1, nothing is added.
		/// </summary>
		private static void ProcessTransformChain(TransformGroup transformGroup, IList<Visual> elementChain,
												  IList<Transform> nonStandardTransforms, int chainLength)
		{
			Visual a = elementChain[0];
			Visual b = a;

			TransformCollection childTransforms = transformGroup.Children;

			int topIndex = chainLength - 1;
			int i;
			for (i = 1; i <= topIndex; i++)
			{
				Transform nonStandardTransform = nonStandardTransforms[i];
				Visual visual = elementChain[i];
				if (nonStandardTransform != null)
				{
					//We found a node in the chain with a non null NonStandardTransform. Add up the facts we gather between the 
					//last boundary of that type and this one.
					if (a != b)
					{
						AddToTransformCollection(childTransforms, a.TransformToAncestor(b));
					}

					a = visual;
					childTransforms.Add(nonStandardTransform);
				}
				else
				{
					// also add the transformation closer to the end.  Parent element shouldn't be lost
					if (i == topIndex)
					{
						AddToTransformCollection(childTransforms, a.TransformToAncestor(visual));
					}
				}

				b = visual;
			}
		}

		/// <summary>
		/// Flattening keeps transformGroup one level deep.
		/// </summary>
		private static void AddToTransformCollection(TransformCollection transformCollection, GeneralTransform transform)
		{
			TransformGroup transformGroup = transform as TransformGroup;
			if (transformGroup != null)
			{
				// Flatten the transform to avoid nested transform groups.
				foreach (Transform childTransform in transformGroup.Children)
				{
					transformCollection.Add(childTransform);
				}
			}
			else
			{
				transformCollection.Add(transform as Transform);
			}
		}

		#endregion

		#region C1MouseCapture

		/// <summary>
		/// Existing capture is never taken over: the result is true only if this element already
		/// holds it. Capture is attempted only while the left or right button is down; the middle
		/// button alone gives false.
		/// </summary>
		internal static bool TryCaptureMouse(this UIElement element)
		{
			// Current object already captured?
			if (Mouse.Captured != null)
				return Mouse.Captured == element;

			// No mouse button is currently pressed?
			if (Mouse.LeftButton != MouseButtonState.Pressed && Mouse.RightButton != MouseButtonState.Pressed)
				return false;

			return element.CaptureMouse();
		}
		#endregion

		#region C1GetRootVisual
		static internal UIElement GetMainWindow()
		{
			if (Application.Current == null)
				return null;
			return Application.Current.MainWindow;
		}

		internal static UIElement C1GetRootVisual(this UIElement element)
		{
			// GetParents follows popups to their owners here, unlike the root lookups in
			// C1TransformToVisual and HitTest.
			return UIElementEx.GetParents(element)
				.LastOrDefault() as UIElement;
		}
		#endregion

		#region GetPaarents

		/// <summary>
		/// Lazy iterator, so nothing is walked until enumerated. A null element gives an empty
		/// sequence.
		/// </summary>
		internal static IEnumerable<DependencyObject> GetParents(DependencyObject element, bool includeSelf = true, bool walkPopupParent = true)
		{
			if (element == null)
				yield break;
			if (includeSelf)
				yield return element;

			// When the visual tree ends at the child of a Popup, the walk continues with the Popup itself.
			var current = element;
			while (true)
			{
				var visualParent = VisualTreeHelper.GetParent(current);
				if (visualParent != null)
				{
					current = visualParent;
					yield return visualParent;
				}
				else
				{
					var el = current as FrameworkElement;
					var pop = el?.Parent as Popup;
					if (walkPopupParent && el != null && pop != null)
					{
						current = pop;
						yield return pop;
					}
					else
						break;
				}
			}
		}
		#endregion

		#region HitTest
		internal static IEnumerable<UIElement> HitTestProjectionWorkaround(this UIElement element, Point intersectingPoint)
		{
			// In WPF4, PointHitTest doesn't work for 3D projection. As it doesn't seems to be fixed
			// in WPF4.5. So we use a workaround based on the InputHitTest for this scenario.
			return element.HitTest(intersectingPoint);
		}

		internal static IEnumerable<UIElement> HitTest(this UIElement element, System.Windows.Point intersectingPoint)
		{
			var list = new List<UIElement>();

			if (element == null)
				return list;

			// intersectingPoint is in rootVisual's coordinates and is translated into element's
			// coordinates before InputHitTest.
			var rootVisual = UIElementEx.GetParents(element, true, false)
									 .Where(e => e is UIElement)
									 .LastOrDefault() as UIElement;

			if (rootVisual == null)
				return list;

			var currentPt = element.InputHitTest(rootVisual.TranslatePoint(intersectingPoint, element)) as DependencyObject;
			if (currentPt != null)
			{
				UIElement ui;
				do
				{
					// The result runs from the hit element outward. Only UIElements are collected,
					// and the walk stops after element is added, or at the tree root if element is
					// never reached.
					ui = currentPt as UIElement;
					if (ui != null)
						list.Add(ui);

					var fce = currentPt as FrameworkContentElement;
					if (fce != null)
					{
						// A FrameworkContentElement is not a Visual, so its logical parent is used
						// instead.
						currentPt = fce.Parent;
					}
					else
					{
						try
						{
							// note: when 3d visual in element, Visual.GetParent throws InvalidOperationException 
							currentPt = VisualTreeHelper.GetParent(currentPt);
						}
						catch
						{
							// A failing GetParent ends the walk and keeps what was collected so
							// far.
							currentPt = null;
						}
					}
				} while (ui != element && currentPt != null);
			}

			return list;
		}

		#endregion
	}
}
